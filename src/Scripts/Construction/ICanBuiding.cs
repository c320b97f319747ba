/*
 * Build states, plus the contract a placeable building implements: preview, build start from a
 * construction ID, state machine access, progress, area display and placement checks.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public enum BuildState
    {
        Preview = 0,
        Buiding = 1,
        Finish = 2,
    }

    public interface ICanBuiding
    {
        GameObject PreviewInit();
        void BuildInit(string constructionID);
        FSM<BuildState> GetBuildFsm();
        void UpdatePosition();
        void DestroySelf();
        void UpBuildingProgress();
        void ShowOccupiedArea(bool on, Color color);
        bool CheckBuild();
        int GetConfigInfoID();
    }
}
