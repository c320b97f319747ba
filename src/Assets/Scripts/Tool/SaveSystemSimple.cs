/*
 * Saves and restores game state as encrypted files under the persistent data path. OnInit builds
 * one collector per game system or model and then loads the existing saves. Save and NewSaveData
 * make each collector Collect its live state, wrap the collector list in a SaveData with a CRC32
 * checksum, and hand it to SaveToFile on a thread-pool task. Files are written as JSON, then
 * Brotli, then AES, and LoadFromFile reverses that chain and drops any file whose checksum no
 * longer matches. ApplySaveData pushes a chosen save back into the live collectors by matching
 * runtime types, and mCurSaveData tracks which save later Save calls overwrite.
 */
namespace Torvibex
{
    using UnityEngine;
    using QFramework;
    using System.Linq;
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Threading.Tasks;

    /// <summary>
    /// 存档系统
    /// </summary>
    public class SaveSystem : AbstractSystem
    {
        protected override void OnInit()
        {
            // ApplySaveData finds collectors by exact runtime type with Find, so only the first
            // collector of a given type here would ever receive loaded data.
            mCollectors = new List<CollectorBase>()
            {
                new DateCollector(this.GetSystem<DateSystem>()),

                new TilemapSystemCollector(this.GetSystem<TilemapSystem>()),

                new ConstructionSystemCollector(this.GetSystem<ConstructionSystem>()),

                new InventorySystemCollector(this.GetModel<PlayerModel>()),
                new CraftSystemCollector(this.GetSystem<CraftSystem>()),

                new CollectionSystemCollector(this.GetSystem<CollectionSystem>()),
                new PetSystemCollector(this.GetSystem<PetSystem>()),

                new FarmSystemCollector(this.GetModel<PlayerModel>()),
                new MiningSystemCollector(this.GetSystem<MiningSystem>()),

                new QuestSystemCollector(this.GetModel<PlayerModel>()),
                new DecorationSystemCollector(this.GetModel<PlayerModel>()),
                new BuffSystemCollercor(this.GetSystem<BuffSystem>()),

                new GameStateSystemCollector(this.GetModel<PlayerModel>()),
            };

            // Fills mSaveDatas at startup. If the Saves folder does not exist yet,
            // Directory.GetFiles throws, Load logs an error, and the list stays empty.
            Load();
        }
        private string SaveDirectoryPath => Path.Combine(Application.persistentDataPath, "Saves");
        /// <summary>
        /// Rescans the folder on every call, so the result includes files from background saves
        /// that have finished. The list is sorted with the newest SaveTime first.
        /// </summary>
        public void GetSaveDatas(out List<SaveData> saveDatas)
        {
            Load();
            saveDatas = mSaveDatas.OrderByDescending(data => data.SaveTime).ToList();
        }
        /// <summary>
        /// Overwrites the current save: mCurSaveData keeps its title and its FilePath, and
        /// SaveToFile deletes that file before writing a fresh one. With no current save, a new
        /// untitled SaveData is written instead and is not stored in mCurSaveData, so each such
        /// call adds another file.
        /// </summary>
        public void Save()
        {
            foreach (var item in mCollectors)
            {
                item.Collect();
            }
            var saveData = mCurSaveData ?? new SaveData();
            saveData.Version = this.GetModel<VersionModel>().VersionConfig.CurrentVersion.FullVersion;
            saveData.SaveTime = System.DateTime.Now;
            // Collectors is the mCollectors list object itself, so the serialized content is
            // whatever the collectors hold when the background task serializes them.
            saveData.Collectors = mCollectors;
            // The checksum covers only Collectors, so setting SaveTitle afterwards does not change
            // it.
            saveData.Checksum = CalculateChecksum(saveData);
            saveData.SaveTitle = mCurSaveData?.SaveTitle;

            // 在异步任务外捕获所有必要数据
            var capturedSaveData = saveData;
            var saveDir = SaveDirectoryPath; // 可能依赖Unity API
            // AESKey reads PlayerPrefs, which Unity only allows on the main thread, so the key is
            // fetched here and not inside the task.
            var aesKey = AESKey;

            // The task is not awaited, and SaveToFile catches and logs its own errors, so the
            // caller gets no completion or failure signal.
            Task.Run(() =>
            {
                // 异步任务中使用捕获的变量
                SaveToFile(capturedSaveData, saveDir, aesKey);
            });
        }

        /// <summary>
        /// Starts a new save slot under the given title and makes it current, so later Save calls
        /// overwrite this slot.
        /// </summary>
        public void NewSaveData(string saveTitle)
        {
            foreach (var item in mCollectors)
            {
                item.Collect();
            }
            var saveData = new SaveData();
            saveData.Version = this.GetModel<VersionModel>().VersionConfig.CurrentVersion.FullVersion;
            saveData.SaveTime = System.DateTime.Now;
            saveData.Collectors = mCollectors;
            saveData.Checksum = CalculateChecksum(saveData);
            saveData.SaveTitle = saveTitle;

            mCurSaveData = saveData;

            // 在异步任务外捕获所有必要数据
            var capturedSaveData = saveData;
            var saveDir = SaveDirectoryPath; // 可能依赖Unity API
            var aesKey = AESKey;

            Task.Run(() =>
            {
                // 异步任务中使用捕获的变量
                SaveToFile(capturedSaveData, saveDir, aesKey);
            });

        }

        /// <summary>
        /// Rebuilds mSaveDatas from scratch. Files that fail to read, decrypt, parse or validate
        /// come back null and are skipped. An exception outside LoadFromFile, such as a missing
        /// folder, ends the scan and keeps whatever was added so far.
        /// </summary>
        public void Load()
        {
            mSaveDatas = new();
            try
            {
                var allPaths = Directory.GetFiles(SaveDirectoryPath);
                foreach (var savePath in allPaths)
                {
                    var data = LoadFromFile(savePath);
                    if (data != null)
                    {
                        mSaveDatas.Add(data);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"存档加载失败: {e.Message}");
            }
        }

        /// <summary>
        /// A null list or a save not found by List.Contains is ignored. Otherwise the file is
        /// deleted first, then the entry is removed.
        /// </summary>
        public void DeleteSaveData(SaveData saveData)
        {
            if (mSaveDatas == null || !mSaveDatas.Contains(saveData))
            {
                return;
            }
            RemoveSaveFile(saveData.FilePath);
            mSaveDatas.Remove(saveData);
        }

        /// <summary>
        /// Marks the save as current and copies each stored collector into the live collector of
        /// the same runtime type before calling Apply on it. Stored collectors with no matching
        /// type are skipped. SaveDataLoadedEvent is sent only after every matched collector has
        /// applied.
        /// </summary>
        public void ApplySaveData(SaveData saveData)
        {
            mCurSaveData = saveData;
            foreach (var data in saveData.Collectors)
            {
                var collect = mCollectors.Find(c => c.GetType() == data.GetType());
                if (collect != null)
                {
                    collect.CopyFrom(data);
                    collect.Apply();
                }
            }
            TypeEventSystem.Global.Send(new SaveDataLoadedEvent());
        }
        /// <summary>
        /// Re-applies mCurSaveData without sending SaveDataLoadedEvent. ApplySaveData or
        /// NewSaveData must have set mCurSaveData first, or reading Collectors throws a
        /// NullReferenceException.
        /// </summary>
        public void ResetDataFormCurSaveData()
        {
            foreach (var data in mCurSaveData.Collectors)
            {
                var collect = mCollectors.Find(c => c.GetType() == data.GetType());
                if (collect != null)
                {
                    collect.CopyFrom(data);
                    collect.Apply();
                }
            }
        }
        /// <summary>
        /// Returns its input unchanged; no version conversion happens here.
        /// </summary>
        public SaveData HandleVersionMigration(SaveData loadedData)
        {
            return loadedData;
        }

        /// <summary>
        /// Each write gets a new file name built from the version and a fresh GUID, so the old file
        /// at FilePath is removed first and FilePath is repointed. Data goes to a .tmp file, is
        /// read back and checksum-verified with the same key, and only then moved into place. If
        /// verification fails, the .tmp file stays and nothing is moved.
        /// </summary>
        public void SaveToFile(SaveData saveData, string saveDirectoryPath = null, byte[] aesKey = null)
        {
            try
            {


                // Ensure the directory exists
                if (saveDirectoryPath == null)
                {
                    saveDirectoryPath = SaveDirectoryPath;
                }
                if (!Directory.Exists(saveDirectoryPath))
                {
                    Directory.CreateDirectory(saveDirectoryPath);
                }

                if (saveData.FilePath != null)
                {
                    RemoveSaveFile(saveData.FilePath);
                }

                saveData.FilePath = Path.Combine(saveDirectoryPath, $"save_{saveData.Version}_{System.Guid.NewGuid()}.dat");

                // Write to a temporary file
                var tempPath = saveData.FilePath + ".tmp";
                Debug.Log(saveData.FilePath);
                var bytes = Serialize(saveData, aesKey);
                File.WriteAllBytes(tempPath, bytes);

                // Validate the save file in the temporary path
                if (ValidateSave(tempPath, aesKey))
                {
                    // If a file already exists at the target path, replace it
                    if (File.Exists(saveData.FilePath))
                    {
                        // With a fresh GUID name the target rarely exists, so Move is the usual
                        // branch. Replace is passed null, so no backup copy is kept.
                        File.Replace(tempPath, saveData.FilePath, null);
                    }
                    else
                    {
                        File.Move(tempPath, saveData.FilePath);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"保存失败: {e.Message}");
            }
        }

        /// <summary>
        /// Empty or missing paths only log a warning, and delete errors are caught, so callers
        /// never see an exception.
        /// </summary>
        public void RemoveSaveFile(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                {
                    Debug.LogWarning("文件路径无效或文件不存在。");
                    return;
                }

                File.Delete(filePath);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"移除存档失败: {e.Message}");
            }
        }

        /// <summary>
        /// Decrypts with the current PlayerPrefs key, then ValidateSave reads and decrypts the file
        /// a second time to compare checksums. Any failure, including a key that no longer fits the
        /// file, yields null.
        /// </summary>
        public SaveData LoadFromFile(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    Debug.LogError("文件路径无效或文件不存在。");
                    return null;
                }

                var bytes = File.ReadAllBytes(path);
                var data = Deserialize(bytes);
                if (ValidateSave(path))
                {
                    return data;
                }
                return null;
            }
            catch (Exception e)
            {
                Debug.LogError($"加载失败: {e.Message}");
                return null;
            }
        }

        // ================ 校验模块 ================
        private bool ValidateSave(string path, byte[] aesKey = null)
        {
            try
            {
                var bytes = File.ReadAllBytes(path);
                var data = Deserialize(bytes, aesKey);
                // A throw while reading, decrypting or parsing counts as invalid, the same as a
                // checksum mismatch.
                return data.Checksum == CalculateChecksum(data);
            }
            catch
            {
                Debug.LogError("数据校验失败");
                return false;
            }
        }

        /// <summary>
        /// Serializes a SaveData holding only the collectors with Unity's JsonUtility rather than
        /// Newtonsoft. The CRC therefore depends only on JsonUtility's output for Collectors;
        /// Version, SaveTime, SaveTitle and FilePath do not affect it.
        /// </summary>
        private uint CalculateChecksum(SaveData data)
        {
            var json = JsonUtility.ToJson(new SaveData { Collectors = data.Collectors });
            var bytes = Encoding.UTF8.GetBytes(json);
            return CRC32.Compute(bytes);
        }

        // ================ 序列化模块 ================
        private byte[] Serialize(SaveData data, byte[] aesKey = null)
        {
            // TypeNameHandling.Auto writes $type for collector entries whose runtime type differs
            // from CollectorBase. That lets Deserialize rebuild the concrete collector classes
            // that ApplySaveData matches on.
            var setting = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.Indented
            };

            var json = JsonConvert.SerializeObject(data, setting);
            // Data is compressed before encryption, and Deserialize undoes the steps in reverse
            // order.
            var compressed = BrotliCompress(json);
            return AESEncrypt(compressed, aesKey);
        }

        private SaveData Deserialize(byte[] bytes, byte[] aesKey = null)
        {
            var decrypted = AESDecrypt(bytes, aesKey);
            var json = BrotliDecompress(decrypted);
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };
            return JsonConvert.DeserializeObject<SaveData>(json, settings);
        }

        // ================ 安全模块 ================
        private byte[] BrotliCompress(string input)
        {
            var bytes = Encoding.UTF8.GetBytes(input);
            using var outputStream = new MemoryStream();
            // Leaving this using block disposes the BrotliStream, which flushes the final
            // compressed block, so ToArray must come after it.
            using(var brotliStream = new BrotliStream(outputStream, CompressionLevel.Optimal))
            {
                brotliStream.Write(bytes, 0, bytes.Length);
            }
            return outputStream.ToArray();
        }
        private string BrotliDecompress(byte[] input)
        {
            using var inputStream = new MemoryStream(input);
            using var outputStream = new MemoryStream();
            using (var brotliStream = new BrotliStream(inputStream, CompressionMode.Decompress))
            {
                brotliStream.CopyTo(outputStream);
            }
            return Encoding.UTF8.GetString(outputStream.ToArray());
        }
        /// <summary>
        /// Calls LoadEncryptionKey on every access, so each read goes to PlayerPrefs.
        /// </summary>
        private byte[] AESKey => LoadEncryptionKey();
        private byte[] AESEncrypt(byte[] input, byte[] key = null)
        {
            // Aes.Create defaults to CBC with PKCS7 padding. The same fixed 16-byte IV is set in
            // AESDecrypt, so decryption reverses this.
            using var aes = Aes.Create();
            aes.Key = key ?? AESKey;
            aes.IV = new byte[16];
            using var ms = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block, so ms.ToArray must follow
            // this block.
            using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cs.Write(input, 0, input.Length);
            }
            return ms.ToArray();
        }
        private byte[] AESDecrypt(byte[] input, byte[] key = null)
        {
            using var aes = Aes.Create();
            aes.Key = key ?? AESKey;
            aes.IV = new byte[16];
            using var ms = new MemoryStream();
            using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
            {
                cs.Write(input, 0, input.Length);
            }
            return ms.ToArray();
        }
        /// <summary>
        /// Keeps a 32-byte random key as Base64 in PlayerPrefs, creating and storing it on first
        /// use. If that entry is lost, a new key is made, earlier save files no longer decrypt, and
        /// LoadFromFile returns null for them.
        /// </summary>
        private byte[] LoadEncryptionKey()
        {
            var savedKey = PlayerPrefs.GetString("EncryptionKey", null);
            if (string.IsNullOrEmpty(savedKey))
            {
                using var rng = new RNGCryptoServiceProvider();
                var keyBytes = new byte[32];
                rng.GetBytes(keyBytes);
                savedKey = Convert.ToBase64String(keyBytes);
                PlayerPrefs.SetString("EncryptionKey", savedKey);
            }
            return Convert.FromBase64String(savedKey);
        }

        /// <summary>
        /// Live collectors built in OnInit; each SaveData written by Save or NewSaveData references
        /// this same list.
        /// </summary>
        List<CollectorBase> mCollectors;
        /// <summary>
        /// Saves found by the most recent Load.
        /// </summary>
        List<SaveData> mSaveDatas;
        /// <summary>
        /// Save that Save overwrites; set by NewSaveData and ApplySaveData, and null until one of
        /// them runs.
        /// </summary>
        SaveData mCurSaveData = null;
    }

    /// <summary>
    /// Table-driven CRC-32. The static constructor precomputes the remainder for each byte value
    /// with eight shift-and-conditional-XOR steps, and Compute folds each input byte through that
    /// table.
    /// </summary>
    public static class CRC32
    {
        private static readonly uint[] Table;
        static CRC32()
        {
            Table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint crc = i;
                for (int j = 0; j < 8; j++)
                    crc = (crc >> 1) ^ ((crc & 1) * 0xEDB88320);
                Table[i] = crc;
            }
        }

        public static uint Compute(byte[] data)
        {
            // The register starts at all ones and is inverted at the end. For empty input it stays
            // 0xFFFFFFFF, so the result is 0.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
                crc = (crc >> 8) ^ Table[(crc ^ b) & 0xFF];
            return ~crc;
        }
    }
}
