// Stand-in for Unity's Resources and SceneManager: assets and scenes registered through StandIn.Engine.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Engine.Assets(path).OfType<T>().ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.AllObjects().OfType<T>().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub, and the operation comes back already done. Unity
            // frees unreferenced assets asynchronously.
            return new AsyncOperation { isDone = true };
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name
        {
            get { return sceneName ?? ""; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveScene);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestLoad(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestLoad(sceneName);
        }
    }
}
