/*
 * ScriptableObject asset that holds the game's current version along with a build-number flag.
 */
using UnityEngine;

namespace Torvibex
{
    [CreateAssetMenu(menuName = "Config/VersionConfig")]
    public class VersionConfig : ScriptableObject
    {
        public GameVersion CurrentVersion;

        [Tooltip("Auto-increment build number")]
        public bool AutoIncrementBuild = true;
    }
}
