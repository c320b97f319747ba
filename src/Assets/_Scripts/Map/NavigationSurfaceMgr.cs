/*
 * Keeps a NavMeshPlus surface in step with the scene. It builds once on Start and rebuilds after
 * construction, tile-map and decoration changes. It broadcasts BuildNavMeshEvent when each build
 * finishes.
 */
using System.Collections;
using NavMeshPlus.Components;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// Empty marker event, sent after every completed bake.
    /// </summary>
    public class BuildNavMeshEvent
    {
        
    }

    public class NavigationSurfaceMgr : ViewController,IController
    {
        public static NavigationSurfaceMgr Instance { get; private set; }

        public NavMeshSurface SelfNavMeshSurface;
        
        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            BuildNavMesh();
            
            TypeEventSystem.Global.Register<ConstructionBuildEvent>((e) =>
            {
                // The rebuild waits one frame. Unity finishes Destroy at the end of a frame, so
                // added or removed objects are in place before the surface is collected.
                // StartGlobal runs the delayed action on the global runner rather than on this
                // object.
                ActionKit.DelayFrame(1,() =>
                {
                    BuildNavMesh();
                }).StartGlobal();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<ConstructionRemovedEvent>((e) =>
            {
                ActionKit.DelayFrame(1,() =>
                {
                    BuildNavMesh();
                }).StartGlobal();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<ConstructionUpdateEvent>((e) =>
            {
                ActionKit.DelayFrame(1,() =>
                {
                    BuildNavMesh();
                }).StartGlobal();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<TileMapDataUpdateEvent>((e =>
            {
                ActionKit.DelayFrame(1,() =>
                {
                    BuildNavMesh();
                }).StartGlobal();
            })).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<DecorationBuildEvent>((e) =>
            {
                ActionKit.DelayFrame(1,() =>
                {
                    BuildNavMesh();
                }).StartGlobal();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<DecorationDeleteEvent>((e) =>
            {
                ActionKit.DelayFrame(1,() =>
                {
                    BuildNavMesh();
                }).StartGlobal();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }
        
        /// <summary>
        /// Each call starts its own coroutine, so several events in one frame start several builds.
        /// </summary>
        private void BuildNavMesh()
        {
            this.StartCoroutine(BuildNavMeshAsync());
        }

        IEnumerator BuildNavMeshAsync()
        {
            // Waits for the bake to finish before notifying listeners.
            yield return SelfNavMeshSurface.BuildNavMeshAsync();
            TypeEventSystem.Global.Send(new BuildNavMeshEvent());
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
