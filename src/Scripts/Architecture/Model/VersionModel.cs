/*
 * Defines a version value that formats itself, and a model that loads the VersionConfig asset from
 * Resources during init.
 */
using QFramework;
using UnityEngine;
using System;

namespace Torvibex
{
    [Serializable]
    public class GameVersion
    {
        public int Major;      // 主版本
        public int Minor;      // 次版本
        public int Patch;      // 修订号
        public string Suffix = ""; // 预发布版本标识（如 "alpha1"）

        /// <summary>
        /// For example, 1, 2, 3 with suffix "alpha1" gives "1.2.3-alpha1". A null or empty suffix
        /// drops the dash, giving "1.2.3".
        /// </summary>
        public string FullVersion => $"{Major}." + $"{Minor}." + $"{Patch}" +
            (string.IsNullOrEmpty(Suffix) ? "" : $"-{Suffix}");
    }

    public class VersionModel : AbstractModel
    {
        public VersionConfig VersionConfig { get; private set; }

        protected override void OnInit()
        {
            VersionConfig = Resources.Load<VersionConfig>("VersionConfig");
        }
    }
}
