// Stand-in for Unity's scene manager (UnityEngine.SceneManagement); Engine in UnityEngine.cs does the loads.
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex;
    public string name;
}

// A load takes effect at the next frame; an async one once it has reached 0.9 and activation is allowed.
public static class SceneManager
{
    public static void LoadScene(int buildIndex) => Engine.next = buildIndex;

    public static void LoadScene(string name) => LoadScene(Engine.scenes.First(s => s.Value.name == name).Key);

    public static AsyncOperation LoadSceneAsync(int buildIndex)
    {
        AsyncOperation op = new AsyncOperation { scene = buildIndex };
        Engine.loading.Add(op);
        return op;
    }

    public static Scene GetActiveScene() => Engine.active;
}
