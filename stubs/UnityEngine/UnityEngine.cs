// Stand-in for the game engine's scripting API (UnityEngine, with its Networking and EventSystems):
// only the members that the SDK, its tests and the example call. Engine plays the engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        public string name;

        // As in the engine, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) {
            return ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        }

        public static bool operator !=(Object a, Object b) {
            return (a == b) == false;
        }

        public static void Destroy(Object obj) {
            // Unlike Unity, which destroys at the end of the frame along with the object's
            // components and sends OnDestroy, this only marks the object at once.
            obj.destroyed = true;
        }
    }

    public sealed class GameObject : Object {
        internal static List<GameObject> scene = new List<GameObject>();

        internal List<Component> components = new List<Component>();

        public string tag;

        public bool activeSelf { get; private set; } = true;

        public Transform transform;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public static GameObject Find(string name) {
            // Inactive and destroyed objects are found here too, while Unity's Find returns only
            // active ones.
            return scene.FirstOrDefault(o => o.name == name);
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true)) {
                if (components.Any(require.type.IsInstanceOfType) == false) {
                    AddComponent(require.type);
                }
            }

            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            SetActive(activeSelf);
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Only Awake is sent here; Unity also sends OnEnable and OnDisable when the active state
        /// changes.
        /// </summary>
        public void SetActive(bool value) {
            activeSelf = value;

            foreach (Component component in components.Where(c => value && c.awoken == false).ToList()) {
                component.awoken = true;
                component.Send("Awake");
            }
        }

        public void SendMessage(string methodName, object value) {
            // When no component has the method, nothing happens here, while Unity by default logs
            // an error.
            components.ToList().ForEach(c => c.Send(methodName, value));
        }
    }

    public class Component : Object {
        internal bool awoken;

        internal bool started;

        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        // As SendMessage does, a value is dropped when the message takes no parameter.
        internal void Send(string message, params object[] args) {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (method != null) {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        private List<IEnumerator> coroutines = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) {
                coroutines.Add(routine);
            }
        }

        internal void StepCoroutines() {
            foreach (IEnumerator routine in coroutines.ToList()) {
                AsyncOperation operation = routine.Current as AsyncOperation;

                if ((operation == null || operation.isDone) && routine.MoveNext() == false) {
                    coroutines.Remove(routine);
                }
            }
        }
    }

    public class ScriptableObject : Object { }

    public class Transform : Component {
        public Vector3 position;
    }

    public class Renderer : Behaviour {
        internal bool seen;

        public Material material = new Material(null) { color = new Color(1f, 1f, 1f, 1f) };
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component {
        public Mesh mesh;
    }

    public class MeshCollider : Component {
        public Mesh sharedMesh;
    }

    public class Mesh : Object {
        public Vector3[] vertices;

        public Vector2[] uv;

        public int[] triangles;

        /// <summary>
        /// Empty here; Unity computes the mesh's normals.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class Shader : Object { }

    public class Material : Object {
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader;

        public Texture2D mainTexture;

        public Material(Shader shader) {
            this.shader = shader;
        }

        public Color color {
            get {
                return GetColor("_Color");
            }

            set {
                SetColor("_Color", value);
            }
        }

        public Color GetColor(string name) {
            return properties.ContainsKey(name) ? (Color)properties[name] : default(Color);
        }

        public void SetColor(string name, Color value) {
            properties[name] = value;
        }

        public float GetFloat(string name) {
            return properties.ContainsKey(name) ? (float)properties[name] : 0f;
        }

        public void SetFloat(string name, float value) {
            properties[name] = value;
        }
    }

    public class Texture2D : Object {
        public int width;

        public int height;

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data) {
            // Only PNG data is accepted here, and only its size is read; Unity also takes JPG and
            // decodes the pixels.
            if (data.Length < 24 || Encoding.ASCII.GetString(data, 1, 3) != "PNG") {
                return false;
            }

            width = (data[18] << 8) | data[19];
            height = (data[22] << 8) | data[23];
            return true;
        }
    }

    public record struct Color(float r, float g, float b, float a);

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z);

    public class Camera : Behaviour {
        public static Camera current;

        public static Camera main {
            get {
                return GameObject.scene.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        // The camera looks along +Z with a 60 degree vertical field of view on a 16:9 screen.
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 eye = gameObject.transform.position;
            float height = 2f * (position.z - eye.z) * (float)Math.Tan(Math.PI / 6);
            return new Vector3(0.5f + (position.x - eye.x) / (height * 16f / 9f), 0.5f + (position.y - eye.y) / height, position.z - eye.z);
        }
    }

    public static class Time {
        public static float deltaTime;
    }

    public static class Application {
        public static bool isEditor;
    }

    public static class SystemInfo {
        public static string deviceUniqueIdentifier = System.Environment.MachineName;

        public static string deviceModel = "stand-in";

        public static string operatingSystem = System.Environment.OSVersion.ToString();
    }

    public static class Resources {
        public static Object Load(string path, Type systemTypeInstance) {
            if (systemTypeInstance == typeof(Shader) && File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".shader"))) {
                return new Shader() { name = Path.GetFileName(path) };
            }

            return null;
        }
    }

    public static class JsonUtility {
        public static T FromJson<T>(string json) {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions() { IncludeFields = true });
        }
    }

    public class WWWForm {
        internal Dictionary<string, string> fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) {
            fields[fieldName] = value;
        }
    }

    public class AsyncOperation {
        internal Task task;

        public bool isDone {
            get {
                return task.IsCompleted;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        internal Type type;

        public RequireComponent(Type type) {
            this.type = type;
        }
    }

    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public static class Engine {
        // Start once, Update on enabled behaviours, coroutines, then the main camera draws every
        // enabled renderer of an active object.
        public static void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> behaviours = Behaviours();

            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started == false)) {
                behaviour.started = true;
                behaviour.Send("Start");
            }

            behaviours.Where(b => b.enabled).ToList().ForEach(b => b.Send("Update"));
            behaviours.ForEach(b => b.StepCoroutines());
            Camera.current = Camera.main;

            foreach (Renderer renderer in Active().OfType<Renderer>().Where(r => Camera.current != null && r.enabled).ToList()) {
                renderer.gameObject.SendMessage("OnWillRenderObject", null);

                // Every enabled renderer of an active object counts as seen, once and for good,
                // with no frustum test; Unity sends OnBecameVisible only when a camera can see it
                // and OnBecameInvisible when it leaves.
                if (renderer.seen == false) {
                    renderer.seen = true;
                    renderer.gameObject.SendMessage("OnBecameVisible", null);
                }
            }

            Camera.current = null;
        }

        // Such as OnApplicationPause, to every active behaviour.
        public static void Send(string message, params object[] args) {
            Behaviours().ForEach(b => b.Send(message, args));
        }

        // As unloading a scene does.
        public static void Clear() {
            Send("OnDestroy");

            foreach (GameObject gameObject in GameObject.scene) {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }

            GameObject.scene.Clear();
        }

        private static List<Component> Active() {
            return GameObject.scene.Where(o => o.activeSelf).SelectMany(o => o.components).ToList();
        }

        private static List<MonoBehaviour> Behaviours() {
            return Active().OfType<MonoBehaviour>().ToList();
        }
    }
}

namespace UnityEngine.Networking {
    public class UnityWebRequest {
        private static HttpClient client = new HttpClient();

        private HttpRequestMessage message;

        // 0 when the server could not be reached.
        public long responseCode;

        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) {
            return new UnityWebRequest() { message = new HttpRequestMessage(HttpMethod.Get, uri) };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData) {
            UnityWebRequest request = Get(uri);
            request.message.Method = HttpMethod.Post;
            request.message.Content = new FormUrlEncodedContent(formData.fields);
            return request;
        }

        public AsyncOperation SendWebRequest() {
            return new AsyncOperation() { task = Send() };
        }

        private async Task Send() {
            try {
                HttpResponseMessage response = await client.SendAsync(message);
                responseCode = (long)response.StatusCode;
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                downloadHandler.text = Encoding.UTF8.GetString(downloadHandler.data);
            }
            catch (HttpRequestException) {
            }
        }
    }

    public class DownloadHandler {
        public byte[] data;

        public string text;
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData { }

    public class EventTrigger : MonoBehaviour {
        /// <summary>
        /// Empty here; Unity's EventTrigger runs the entries registered for a click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
}

namespace UnityEngine.UI {
    // Here only so that the namespace exists.
    public class Graphic { }
}
