/*
 * Lifecycle contract for a scene manager: enter, update and exit.
 */
namespace Torvibex
{
    public interface ISceneMgr
    {
        void EnterScene();
        void UpdateScene();
        void ExitScene();
    }
}
