/*
 * Lazily created singleton that survives scene loads and wraps Resources loading; GCCollect runs
 * two garbage collections, unloads unused assets, then collects twice more.
 */
using UnityEngine;
public class ResourceManager : MonoBehaviour
{

        private static ResourceManager _instance;

        public static bool Valied
        {
            get { return _instance != null; }
        }

        public static ResourceManager Instance
        {
            get
            {
                // AddComponent on the new, active GameObject runs Awake at once, which sets
                // _instance before it is returned.
                if (_instance == null)
                {
                    GameObject total = new GameObject();
                    total.AddComponent<ResourceManager>();
                    total.name = "ResourceManager";
                }

                return _instance;
            }
        }

        void Awake()
        {
            if (_instance != null)
            {
                if (_instance != this)
                {
                    GameObject.DestroyObject(this.gameObject);
                    return;
                }
            }

            _instance = this;

            DontDestroyOnLoad(this);
        }

        public static void GCCollect()
        {
            System.GC.Collect();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.Collect();
        }

        public bool UseAssetBundle = true;

        public T LoadResource<T>(string name) where T : Object
        {
            T temp = Resources.Load<T>(name);
            // The clamp applies only when T is exactly Texture2D; loading the same image as
            // Texture leaves its wrap mode unchanged.
            if (temp != null&&typeof(T) == typeof(Texture2D))
                (temp as Texture2D).wrapMode = TextureWrapMode.Clamp;
            return temp;
        }



        public GameObject LoadGamePrefab(string pfbName)
        {
            // pfbName is relative to Game/prefabs inside Resources; null comes back when nothing
            // loads there.
            return Resources.Load<GameObject>("Game/prefabs/" + pfbName);
        }
}
