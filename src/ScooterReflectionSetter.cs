/*
 * In Awake, picks the cubemap that matches the active scene's name and assigns it to the
 * renderer's _ReflectionMap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScooterReflectionSetter : MonoBehaviour
{
    [SerializeField] Renderer renderer; 
    [SerializeField] Cubemap rocketGardenTexture;
    [SerializeField] Cubemap issTexture;
    [SerializeField] Cubemap moonTexture;
    [SerializeField] Cubemap marsTexture;
    [SerializeField] Cubemap europaTexture;

    private void Awake()
    {
        Cubemap reflectionMap = null;
        // Names must match exactly, case included; any other scene leaves reflectionMap null, and
        // that null is still passed to SetTexture.
        switch(SceneManager.GetActiveScene().name)
        {
            case "RocketGarden":
                reflectionMap = rocketGardenTexture;
                break;
            case "ISS":
                reflectionMap = issTexture;
                break;
            case "Moon":
                reflectionMap = moonTexture;
                break;
            case "Mars":
                reflectionMap = marsTexture;
                break;
            case "Europa":
                reflectionMap = europaTexture;
                break;
        }

        // Reading renderer.material gives this renderer its own material instance, so the shared
        // material is left unchanged.
        renderer.material.SetTexture("_ReflectionMap", reflectionMap);
    }
}
