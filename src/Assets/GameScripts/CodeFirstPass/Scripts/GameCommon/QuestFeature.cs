/*
 * Message class with one public field, ScoreInfo, holding a cfg.score.Score value.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class ScoreTargetCompleteEvent
    {
        public cfg.score.Score ScoreInfo;
    }
}
