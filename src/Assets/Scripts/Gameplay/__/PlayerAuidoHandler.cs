/*
 * Plays footstep, swing and craft sounds in step with the character animation by listening to the
 * Spine events that PlayerAnimation forwards. Footsteps choose between two configured sounds: the
 * active scene name decides for a few fixed scenes, and elsewhere the tile under the player
 * decides.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using System;
using Event = Spine.Event;
using UnityEngine.SceneManagement;

namespace Torvibex
{
    /// <summary>
    /// 角色音频处理
    /// </summary>
    public class PlayerAuidoHandler : MonoBehaviour
    {
        PlayerAnimation mPlayerAnimation;
        void Start()
        {
            // Reads the Player singleton in Start, so Player.Start must already have run.
            mPlayerAnimation = Player.Instance.PlayerAnimation;
            // The four audio names are read from the audio config once here, by fixed ids, and
            // captured by the handler below.
            var cfg = Game.Interface.GetModel<ConfigModel>().GetTable().TBAudio;
            string footStepPath = cfg.DataMap[10006].AudioName;
            string footStepPath2 = cfg.DataMap[10005].AudioName;
            string swingPath = cfg.DataMap[10014].AudioName;
            string craftPath = cfg.DataMap[10031].AudioName;
            mPlayerAnimation.OnCharacterSpineEvent += (Spine.TrackEntry t, Event e) =>
            {
                if (e.Data.Name == "FootStep")
                {
                    // 以下场景使用固定脚步音
                    if (SceneManager.GetActiveScene().name == "Room" || SceneManager.GetActiveScene().name == "School_Sewer" || SceneManager.GetActiveScene().name == "MineShaft_1")
                    {
                        AudioKit.PlaySound(footStepPath, false);
                    }
                    else
                    {
                        // The tile is read at the cell that contains this object's position.
                        Vector3Int CurCellPos = TilemapMgr.Instance.WorldToCell(transform.position);
                        string tileName = TilemapMgr.Instance.GetTileName(CurCellPos);
                        // 移除最后一个下划线及其后面的内容
                        int lastUnderscoreIndex = tileName.LastIndexOf('_');
                        // The last underscore and what follows it are removed: "Soil_3" becomes
                        // "Soil" and "Tiles_9_2" becomes "Tiles_9", while a name with no
                        // underscore is kept whole.
                        if (lastUnderscoreIndex >= 0)
                        {
                            tileName = tileName.Substring(0, lastUnderscoreIndex);
                        }
                        // Tiles_9, Tiles_10, Pavage, Soil and Tunnels play the first footstep
                        // sound; Highland, SecondHighland and any other name play the second.
                        switch (tileName)
                        {
                            case "Tiles_9":
                            case "Tiles_10":
                                AudioKit.PlaySound(footStepPath, false);
                                break;
                            case "Pavage":
                            case "Soil":
                            case "Tunnels":
                                AudioKit.PlaySound(footStepPath, false);
                                break;
                            case "Highland":
                            case "SecondHighland":
                                AudioKit.PlaySound(footStepPath2, false);
                                break;
                            default:
                                AudioKit.PlaySound(footStepPath2, false);
                                break;
                        }
                    }
                }
                // These are separate checks, but each event has one name, so at most one sound
                // plays per event.
                if (e.Data.Name == "Swing")
                {
                    AudioKit.PlaySound(swingPath, false);
                }
                if (e.Data.Name == "Craft")
                {
                    AudioKit.PlaySound(craftPath, false);
                }
            };
        }
    }
}
