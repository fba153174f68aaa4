// Stand-in for Unity's engine, UI, events, scenes and resources (not Unity's code), written from
// the calls the game's scripts make. No art or sound ships: sprites are blank placeholders named by
// their path, and an AudioSource only records what it plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public List<AudioClip> played = new List<AudioClip>();
        public void Play() => played.Add(clip);
    }

    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>With no camera the world point is the screen point.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
    }

    public static class Resources
    {
        /// <summary>A registered prefab, a placeholder sprite, or a TextAsset from the file under
        /// the program's Resources folder with that path and any extension; null when none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!Engine.resources.TryGetValue((path, typeof(T)), out Object found))
            {
                if (typeof(T) == typeof(Sprite)) found = new Sprite { name = path };
                else found = (Object)Engine.LoadPrefab(path) ?? ReadText(path);
                Engine.resources[(path, typeof(T))] = found;
            }
            return found as T;
        }

        static TextAsset ReadText(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) => calls.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerDown,
        PointerUp,
        PointerClick,
        Drag,
    }

    public class BaseInput
    {
        public Vector2 mousePosition;
    }

    public class BaseInputModule
    {
        public BaseInput input = new BaseInput();
    }

    public class BaseEventData
    {
        public BaseInputModule currentInputModule;
    }

    /// <summary>Engine.Send delivers pointer events to the entries of their type.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are built by the builders that the start program registers.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Engine.Load(sceneBuildIndex);
            return new AsyncOperation();
        }
    }
}
