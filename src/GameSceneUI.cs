/*
 * Drives the game scene's 360 and VR interface. Scene-transition events decide which container
 * stays active. The 2D buttons, a gaze button, the Escape key and the VR overlay close button each
 * lead to a scene switch. Each switch builds a new transition payload: it copies the category and
 * collection layout from the payload stored at AfterSceneLoad, and takes the item from whatever
 * NavigationMotionController is in the scene. That stored payload must be set before any button or
 * key switches scenes, since every switch reads it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using CYTELIX.SceneTransitions;

public class GameSceneUI : MonoBehaviour, ITransitionEventListener
{
	[SerializeField]
	private GazeListener BtnVR_GameScene2D;
	[SerializeField]
	private Button Btn2D_Menu2D;
	[SerializeField]
	private Button Btn2D_GameSceneVR;
	[SerializeField]
	private Transform container360;
	[SerializeField]
	private Transform containerVR;

	/// <summary>
	/// Payload from the last AfterSceneLoad event; every scene switch reuses its custom scene name,
	/// category and layout.
	/// </summary>
	private BaseTransitionPayload transitionPayload;

	/// <summary>
	/// Set by the first VR overlay close press so later presses start no further transition;
	/// nothing in this component clears it.
	/// </summary>
	private bool backButtonTapped;
	private bool isInVR;

	private void Awake()
	{
		// Starts hidden; BeforeFadeIn reveals it only when the target scene is not the VR scene.
		container360.gameObject.SetActive(false);
	}

	public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
	{
		if (type == SceneChangeEventType.AfterSceneLoad)
		{
			this.transitionPayload = transitionPayload;
			SetupSceneDependencies(transitionPayload.TargetSceneType == SceneType.GameSceneVR);
		}

		if (type == SceneChangeEventType.BeforeFadeIn)
		{
			// Uses the event's payload argument, so the 360 canvas is shown for every non-VR
			// target.
			container360.gameObject.SetActive(transitionPayload.TargetSceneType != SceneType.GameSceneVR);
		}
	}

	protected void Start()
	{
		BtnVR_GameScene2D.GazeCompleteSignal.AddListener(() =>
		{
			GotoScene(SceneType.GameScene2D, transitionPayload.CustomSceneName);
		});

		Btn2D_Menu2D.onClick.AddListener(() =>
		{
			GotoScene(SceneType.Menu2D);
		});

		Btn2D_GameSceneVR.onClick.AddListener(GotoGameSceneVR);
	}

	/// <summary>
	/// The checks run in order and only the first failing one prompts. With no gyroscope (ignored
	/// in the editor), the error's handler does nothing and VR is never entered. Slow rendering or
	/// a small screen instead offers a confirm that still enters VR and a cancel that stays put.
	/// </summary>
	private void GotoGameSceneVR()
	{
		// if the device has no gyroscope prompt the error.
		if (!SystemInfo.supportsGyroscope && !Application.isEditor)
		{
			Action handler = () =>
			{
				// do nothing.
			};
			// Prompt error
			UI.ErrorManagement.ErrorManager.Instance.PromptError(UI.ErrorManagement.ErrorType.NoGyroscopeFound, container360.GetComponent<Canvas>(), handler);
		}
		// if the device has bad performance prompt the error, but still allow the user to move forward.
		else if (DevicePerformanceIndicator.AverageFrameRenderTime > 40)
		{
			Action cancelHandler = () =>
			{
				// do nothing.
			};
			Action confirmHandler = () =>
			{
				GotoScene(SceneType.GameSceneVR, transitionPayload.CustomSceneName);
			};
			// Prompt error
			UI.ErrorManagement.ErrorManager.Instance.PromptError(UI.ErrorManagement.ErrorType.BadPerformance, container360.GetComponent<Canvas>(), cancelHandler, confirmHandler);
		}
		else if (ScreenHelper.GetScreenSizeCM().x < 8.5f)
		{
			// Reached only when the gyroscope and frame-time checks pass; a screen width below 8.5
			// cm from GetScreenSizeCM triggers the small-device prompt.
			Action cancelHandler = () =>
			{
				// do nothing.
			};
			Action confirmHandler = () =>
			{
				GotoScene(SceneType.GameSceneVR, transitionPayload.CustomSceneName);
			};
			// Prompt error
			UI.ErrorManagement.ErrorManager.Instance.PromptError(UI.ErrorManagement.ErrorType.SmallDevice, container360.GetComponent<Canvas>(), cancelHandler, confirmHandler);
		}
		// Otherwise, move to the next scene!
		else
		{
			
			GotoScene(SceneType.GameSceneVR, transitionPayload.CustomSceneName);
		}
	}

	private void GotoScene(SceneType type, string customSceneName = null)
	{
		// Disabling the Button components stops further clicks on them while the transition runs.
		Btn2D_GameSceneVR.enabled = false;
		Btn2D_Menu2D.enabled = false;


		// Fades the 360 canvas group to 0 over 0.35 s, then deactivates it; the scene switch below
		// starts at once without waiting for the fade.
		container360.GetComponent<CanvasGroup>().DOFade(0, 0.35f).OnComplete(() =>
		{
			container360.gameObject.SetActive(false);
		});

		// The item is taken from the motion controller, or is null when none is found.
		NavigationMotionController navMotionController = FindObjectOfType<NavigationMotionController>();

		SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload
		{
			TargetSceneType = type,
			CustomSceneName = customSceneName,

			Category = transitionPayload.Category,
			Item = navMotionController != null ? navMotionController.CurrentItem : null,
			CollectionLayout = transitionPayload.CollectionLayout
		});
	}

	/// <summary>
	/// Returns early if either container is missing, leaving isInVR and the overlay hook unchanged.
	/// </summary>
	private void SetupSceneDependencies(bool isVR)
	{
		if (container360 == null || containerVR == null)
		{
			Debug.LogWarning("SetupSceneDependencies ERROR: container360 || containerVR NULL!");
			return;
		}
		isInVR = isVR;
		// Setup 360 UI canvas.
		if (!isInVR)
		{
			// In 360 mode the first child canvas, found even if inactive, is bound to the main
			// camera at plane distance 1, and the VR container is switched off.
			Camera camera = Camera.main;
			Canvas canvas = container360.GetComponentInChildren<Canvas>(true);
			if (canvas != null && camera != null)
			{
				canvas.worldCamera = camera;
				canvas.planeDistance = 1;
			}

			containerVR.gameObject.SetActive(false);
		}
		// Setup VR overlay UI
		else
		{
			container360.gameObject.SetActive(false);
		}
		// The VR overlay button is hooked in both modes.
		HookVROverlayButton();
	}

	private void Update()
	{
		// Escape, which is also the Android back key, leaves VR for the 2D game scene, or leaves
		// the 2D game scene for the 2D menu.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (isInVR)
			{
				GotoScene(SceneType.GameScene2D, transitionPayload.CustomSceneName);
			}
			else
			{
				GotoScene(SceneType.Menu2D);
			}
		}
	}

	private void HookVROverlayButton()
	{
		// Find the main VR overlay button and hook its click signal to move back to the 2D scene.
		TALROVANCamRig3 camRig = FindObjectOfType<TALROVANCamRig3>();
		if (camRig != null && camRig.StereoRender != null)
		{
			// The search includes inactive children, so the overlay can be hooked while it is
			// hidden.
			camRig.StereoRender.GetComponentInChildren<TALROVANOverlayUI>(true).OnButtonClose.AddListener(OnVROverlayButtonPressed);
		}
		else
		{
			Debug.LogWarning("HookVROverlayButton ERROR: camRig not found");
		}
	}

	private void OnVROverlayButtonPressed()
	{
		// Only the first press switches scenes. Unlike GotoScene, this path neither fades the 360
		// canvas nor disables the 2D buttons.
		if (!backButtonTapped)
		{
			NavigationMotionController navMotionController = FindObjectOfType<NavigationMotionController>();
			// Goto 2D sceene
			SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload
			{
				TargetSceneType = SceneType.GameScene2D,
				CustomSceneName = transitionPayload.CustomSceneName,

				Category = transitionPayload.Category,
				Item = navMotionController != null ? navMotionController.CurrentItem : null,
				CollectionLayout = transitionPayload.CollectionLayout
			});
		}
		backButtonTapped = true;
	}
}
