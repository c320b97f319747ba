// Stand-in for QFramework (ViewController and the fluent GameObject/Component extensions): written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace QFramework
{
    /// <summary>A MonoBehaviour that belongs to the game's architecture (found once by reflection).</summary>
    public class ViewController : MonoBehaviour, IController
    {
        IArchitecture IBelongToArchitecture.GetArchitecture() => ArchitectureLocator.Get();
    }

    /// <summary>Calls its IUnRegisters when its object is destroyed.</summary>
    public class UnRegisterOnDestroyTrigger : MonoBehaviour
    {
        private List<IUnRegister> mUnRegisters = new List<IUnRegister>();
        private bool mAwake;
        private void Awake() // a clone made by Instantiate starts with no registrations of its own
        {
            if (mAwake) mUnRegisters = new List<IUnRegister>();
            mAwake = true;
        }
        public void Add(IUnRegister unRegister) => mUnRegisters.Add(unRegister);
        private void OnDestroy() => mUnRegisters.ForEach(u => u.UnRegister());
    }

    /// <summary>Forwards the engine's 2D trigger messages of its object to registered handlers.</summary>
    public class Trigger2DEvents : MonoBehaviour
    {
        public Action<Collider2D> Enter, Stay, Exit;
        private bool mAwake;
        private void Awake()
        {
            if (mAwake) Enter = Stay = Exit = null;
            mAwake = true;
        }
        private void OnTriggerEnter2D(Collider2D other) => Enter?.Invoke(other);
        private void OnTriggerStay2D(Collider2D other) => Stay?.Invoke(other);
        private void OnTriggerExit2D(Collider2D other) => Exit?.Invoke(other);
    }

    public static class QFrameworkExtensions
    {
        private static T GetOrAdd<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

        public static IUnRegister UnRegisterWhenGameObjectDestroyed(this IUnRegister self, GameObject gameObject)
        {
            GetOrAdd<UnRegisterOnDestroyTrigger>(gameObject).Add(self);
            return self;
        }

        public static IUnRegister UnRegisterWhenGameObjectDestroyed<T>(this IUnRegister self, T component) where T : Component =>
            self.UnRegisterWhenGameObjectDestroyed(component.gameObject);

        public static IUnRegister UnRegisterWhenGameObjectDestroyed(this Component self, IUnRegister unRegister, GameObject gameObject) =>
            unRegister.UnRegisterWhenGameObjectDestroyed(gameObject);

        private static IUnRegister On2D(Component self, Action<Collider2D> handler, int kind)
        {
            var events = GetOrAdd<Trigger2DEvents>(self.gameObject);
            if (kind == 0) events.Enter += handler; else if (kind == 1) events.Stay += handler; else events.Exit += handler;
            return new CustomUnRegister(() =>
            {
                if (kind == 0) events.Enter -= handler; else if (kind == 1) events.Stay -= handler; else events.Exit -= handler;
            });
        }

        public static IUnRegister OnTriggerEnter2DEvent(this Component self, Action<Collider2D> onEnter) => On2D(self, onEnter, 0);
        public static IUnRegister OnTriggerStay2DEvent(this Component self, Action<Collider2D> onStay) => On2D(self, onStay, 1);
        public static IUnRegister OnTriggerExit2DEvent(this Component self, Action<Collider2D> onExit) => On2D(self, onExit, 2);

        public static T Self<T>(this T self, Action<T> onDo)
        {
            onDo?.Invoke(self);
            return self;
        }

        public static GameObject Show(this GameObject self)
        {
            self.SetActive(true);
            return self;
        }

        public static T Show<T>(this T self) where T : Component
        {
            self.gameObject.SetActive(true);
            return self;
        }

        public static GameObject Hide(this GameObject self)
        {
            self.SetActive(false);
            return self;
        }

        public static T Hide<T>(this T self) where T : Component
        {
            self.gameObject.SetActive(false);
            return self;
        }

        public static T Instantiate<T>(this T self) where T : Object => Object.Instantiate(self);
        public static T InstantiateWithParent<T>(this T self, Transform parent) where T : Object => Object.Instantiate(self, parent);
        public static T InstantiateWithParent<T>(this T self, Component parent) where T : Object => Object.Instantiate(self, parent.transform);

        public static void DestroySelf(this GameObject self) => Object.Destroy(self);

        /// <summary>Destroys the object, if there is one (null-safe).</summary>
        public static void DestroySelfGracefully(this GameObject self)
        {
            if (self) Object.Destroy(self);
        }

        public static void DestroySelfGracefully<T>(this T self) where T : Component
        {
            if (self) Object.Destroy(self.gameObject);
        }

        public static void DestroyGameObjGracefully<T>(this T self) where T : Component => self.DestroySelfGracefully();

        public static T DestroyChildren<T>(this T self) where T : Component
        {
            foreach (Transform child in self.transform) Object.Destroy(child.gameObject);
            return self;
        }

        public static T AsLastSibling<T>(this T self) where T : Component
        {
            self.transform.SetAsLastSibling();
            return self;
        }

        public static GameObject Layer(this GameObject self, int layer)
        {
            self.layer = layer;
            return self;
        }

        public static GameObject Layer(this GameObject self, string layerName) => self.Layer(LayerMask.NameToLayer(layerName));

        public static T Layer<T>(this T self, int layer) where T : Component
        {
            self.gameObject.layer = layer;
            return self;
        }

        public static Vector3 Position(this Component self) => self.transform.position;
        public static float PositionX(this Component self) => self.transform.position.x;
        public static float PositionY(this Component self) => self.transform.position.y;

        public static GameObject Position(this GameObject self, Vector3 position)
        {
            self.transform.position = position;
            return self;
        }

        public static GameObject Position(this GameObject self, float x, float y) =>
            self.Position(new Vector3(x, y, self.transform.position.z));

        public static T Position<T>(this T self, Vector3 position) where T : Component
        {
            self.transform.position = position;
            return self;
        }

        public static T LocalPositionX<T>(this T self, float x) where T : Component
        {
            var p = self.transform.localPosition;
            self.transform.localPosition = new Vector3(x, p.y, p.z);
            return self;
        }

        public static SpriteRenderer Alpha(this SpriteRenderer self, float alpha)
        {
            var color = self.color;
            color.a = alpha;
            self.color = color;
            return self;
        }

        public static T AddComponent<T>(this Component self) where T : Component => self.gameObject.AddComponent<T>();

        public static T GetRandomItem<T>(this List<T> self) => self[UnityEngine.Random.Range(0, self.Count)];

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> self, Action<T> action)
        {
            foreach (var item in self) action(item);
            return self;
        }

        public static bool IsNullOrEmpty(this string self) => string.IsNullOrEmpty(self);

        public static Vector2 ToVector2(this Vector3 self) => new Vector2(self.x, self.y);
    }
}
