/*
 * Keeps one persistent instance that spawns error popups on a given canvas by error type, tracks
 * them, and can clear them all at once. Each popup's back and continue signals are wired to the
 * caller's callbacks, and the popup is destroyed after the callback runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.ErrorManagement
{
    public class ErrorManager : MonoBehaviour
    {
        public static ErrorManager Instance { get; private set; }

        public static bool IsBusy { get; private set; }

        [SerializeField]
        private GameObject NoGyroscopePrefab;
        [SerializeField]
        private GameObject BadPerformancePrefab;
        [SerializeField]
        private GameObject SmallDevicePrefab;

        private readonly List<GameObject> openPrompts = new List<GameObject>();

        private ErrorManager()
        {
        }

        private void Awake()
        {
            // A second copy destroys itself, so Instance keeps pointing at the first one, which
            // survives scene loads.
            if (FindObjectsOfType<ErrorManager>().Length > 1)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            Instance = this;
        }

        public void PromptError(ErrorType errorType, Canvas canvas, System.Action returnAction)
        {
            PromptError(errorType, canvas, returnAction, null);
        }

        public void PromptError(ErrorType errorType, Canvas canvas, System.Action returnAction, System.Action proceedAction)
        {
            GameObject ErrorPromptPrefab = null;

            switch (errorType)
            {
                case ErrorType.NoGyroscopeFound:
                    ErrorPromptPrefab = NoGyroscopePrefab;
                    break;
                case ErrorType.BadPerformance:
                    ErrorPromptPrefab = BadPerformancePrefab;
                    break;
                case ErrorType.SmallDevice:
                    ErrorPromptPrefab = SmallDevicePrefab;
                    break;
                default:
                    break;
            }

            // Unknown types or an unassigned prefab open nothing and call neither callback.
            if (!ErrorPromptPrefab)
            {
                return;
            }

            GameObject ErrorPrompt = Instantiate(ErrorPromptPrefab, canvas.transform);
            openPrompts.Add(ErrorPrompt);
            ErrorPrompt.GetComponent<AbstractPopupView>().Show();

            // With no return action the popup is shown but neither signal is wired, even when a
            // proceed action is given, so its buttons do nothing.
            if(returnAction == null)
            {
                return;
            }

            ErrorPrompt.GetComponent<AbstractPopupView>().BackButtonClickedSignal = () =>
            {
                returnAction();
                // Destroyed prompts stay in openPrompts; the checks in ClearAllOpenErrorPrompts
                // and GetIsPromptDisplayed skip them because a destroyed Unity object compares as
                // false.
                Destroy(ErrorPrompt);
            };

            if(proceedAction == null)
            {
                return;
            }

            ErrorPrompt.GetComponent<AbstractPopupView>().ContinueButtonClickedSignal = () =>
            {
                proceedAction();
                Destroy(ErrorPrompt);
            };
        }

        public void ClearAllOpenErrorPrompts()
        {
            openPrompts.ForEach(prompt => { if (prompt) Destroy(prompt); });
            openPrompts.Clear();
        }
        
        public bool GetIsPromptDisplayed()
        {
            // Only prompts that still exist count as displayed.
            return openPrompts.Exists(prompt => prompt);
        }

    }
}
