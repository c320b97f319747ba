// Stand-in for QFramework UIKit: panels made from PrefabFactory's prefab of their class name, under a "UIRoot" object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QFramework
{
    public interface IUIData { }
    public class UIPanelData : IUIData { }

    public enum UILevel { Bg, Common, PopUI }

    /// <summary>A panel: OnInit(data) once, OnOpen(data) at each open, OnShow/OnHide, OnClose before it is destroyed.</summary>
    public abstract class UIPanel : MonoBehaviour, IController
    {
        protected IUIData mUIData;

        IArchitecture IBelongToArchitecture.GetArchitecture() => ArchitectureLocator.Get();

        protected virtual void OnInit(IUIData uiData = null) { }
        protected virtual void OnOpen(IUIData uiData = null) { }
        protected virtual void OnShow() { }
        protected virtual void OnHide() { }
        protected virtual void OnClose() { }
        protected virtual void ClearUIComponents() { }

        internal void Init(IUIData uiData)
        {
            mUIData = uiData;
            OnInit(uiData);
        }

        internal void Open(IUIData uiData)
        {
            mUIData = uiData;
            OnOpen(uiData);
        }

        internal void Close() => OnClose();

        public void Show()
        {
            gameObject.SetActive(true);
            OnShow();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            OnHide();
        }

        public void CloseSelf() => UIKit.ClosePanel(this);
    }

    public static class UIKit
    {
        private static GameObject mRoot;
        private static readonly Dictionary<string, UIPanel> mPanels = new Dictionary<string, UIPanel>();

        /// <summary>The DontDestroyOnLoad "UIRoot" object; made again (forgetting its panels) after Engine.Reset destroyed it.</summary>
        private static GameObject Root()
        {
            if (mRoot == null)
            {
                mPanels.Clear();
                mRoot = new GameObject("UIRoot");
                UnityEngine.Object.DontDestroyOnLoad(mRoot);
            }
            return mRoot;
        }

        public static T OpenPanel<T>(IUIData uiData = null) where T : UIPanel => OpenPanel<T>(UILevel.Common, uiData);
        public static T OpenPanel<T>(UILevel level, IUIData uiData = null) where T : UIPanel => (T)OpenPanel(typeof(T).Name, level, uiData);

        /// <summary>Opens the panel of that name; already open: OnOpen(data) again and Show, as the last sibling.</summary>
        public static UIPanel OpenPanel(string panelName, UILevel level = UILevel.Common, IUIData uiData = null)
        {
            var root = Root();
            var panel = GetPanel(panelName);
            if (panel == null)
            {
                // The level argument is ignored in this stub: every panel is made directly under
                // UIRoot, and only sibling order puts the latest opened one on top. UIKit instead
                // places each panel under the layer object that matches its UILevel.
                panel = UnityEngine.Object.Instantiate(PrefabFactory.Get(panelName), root.transform).GetComponent<UIPanel>()
                    ?? throw new InvalidOperationException($"UIKit: no UIPanel class named {panelName}");
                panel.gameObject.name = panelName;
                mPanels[panelName] = panel;
                panel.Init(uiData);
            }
            panel.transform.SetAsLastSibling();
            panel.Open(uiData);
            panel.Show();
            return panel;
        }

        public static T GetPanel<T>() where T : UIPanel => GetPanel(typeof(T).Name) as T;

        private static UIPanel GetPanel(string panelName)
        {
            Root();
            if (!mPanels.TryGetValue(panelName, out var panel) || panel != null) return panel;
            mPanels.Remove(panelName);
            return null;
        }

        public static void ClosePanel<T>() where T : UIPanel => ClosePanel(GetPanel<T>());
        public static void ClosePanel(string panelName) => ClosePanel(GetPanel(panelName));

        /// <summary>OnClose, then the panel's object is destroyed.</summary>
        public static void ClosePanel(UIPanel panel)
        {
            if (panel == null) return;
            if (mPanels.TryGetValue(panel.name, out var open) && open == panel) mPanels.Remove(panel.name);
            panel.Close();
            panel.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(panel.gameObject);
        }

        public static void CloseAllPanel()
        {
            foreach (var panel in new List<UIPanel>(mPanels.Values)) ClosePanel(panel);
        }
    }
}
