// Stand-in for the maker's platform SDK (HFramework's HApi: gameplay reports, custom save, economy,
// analytics and rewarded ads). Not the SDK itself and no server: it keeps the platform's state in
// memory, or in the JSON file the host names, and prints one line starting "HApi" for each call
// that tells the platform something.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace HFramework.API
{
    public struct CustomizationID
    {
        public string category;
        public string itemID;

        public CustomizationID(string category, string itemID)
        {
            this.category = category;
            this.itemID = itemID;
        }
    }

    public struct AnalyticsParamData
    {
        internal readonly string name;
        internal readonly object value;

        public AnalyticsParamData(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }

    public static class HApi
    {
        internal static PlatformState State = new PlatformState();

        /// <summary>
        /// Saves are kept as JSON of the save's fields alone, as Unity serializes them.
        /// </summary>
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object)
                        {
                            return;
                        }

                        foreach (var property in info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList())
                        {
                            info.Properties.Remove(property);
                        }
                    }
                }
            }
        };

        internal static void Tell(string line)
        {
            State.Log.Add(line);
            Console.WriteLine(line);
        }

        internal static void Store()
        {
            if (State.File != null)
            {
                System.IO.File.WriteAllText(State.File, JsonSerializer.Serialize(State, Json));
            }
        }

        public static class Gameplay
        {
            public static event Action<bool> OnGamePause;
            public static event Action OnGameContinue;

            public static void SetCustomSave<T>(T save)
            {
                State.CustomSave = JsonSerializer.Serialize(save, Json);
                Store();
                Tell("HApi SetCustomSave");
            }

            /// <summary>
            /// A fresh copy of the save each time; a new one when there is none.
            /// </summary>
            public static T GetCustomSave<T>() where T : new() =>
                State.CustomSave == null ? new T() : JsonSerializer.Deserialize<T>(State.CustomSave, Json);

            public static int GetBestScore() => State.BestScore;

            public static void SetCurrentScore(int score)
            {
                if (score > State.BestScore)
                {
                    State.BestScore = score;
                    Store();
                }
            }

            public static void StartGame() => Tell("HApi StartGame");

            public static void LoseGame(string reason) => Tell("HApi LoseGame");

            public static void EndLevel() => Tell("HApi EndLevel");

            public static void SetCurrentLevel(int level) => Tell("HApi SetCurrentLevel " + level);

            /// <summary>
            /// A new letter made from the prefab the host registered, if any.
            /// </summary>
            public static bool TryGetLetter(out GameObject letter)
            {
                letter = State.LetterPrefab == null ? null : UnityEngine.Object.Instantiate(State.LetterPrefab);
                Tell("HApi TryGetLetter " + (letter != null ? "given" : "none"));
                return letter != null;
            }

            internal static void RecordLetter(string letter)
            {
                State.Letters.Add(letter);
                Store();
                Tell("HApi LetterCollected " + letter);
            }

            internal static void RaisePause(bool paused) => OnGamePause?.Invoke(paused);

            internal static void RaiseContinue() => OnGameContinue?.Invoke();
        }

        public static class Economy
        {
            public static event Action<CustomizationID> OnCustomizationItemActivated;

            public static void AddSoftCurrency(int amount)
            {
                State.SoftCurrency += amount;
                Store();
                Tell($"HApi AddSoftCurrency {amount} (balance {State.SoftCurrency})");
            }

            public static string GetActiveCustomizationItemID(string category) =>
                State.ActiveItems.TryGetValue(category, out var id) ? id : null;

            public static bool IsCustomizationItemUnlocked(CustomizationID id) =>
                State.UnlockedItems.TryGetValue(id.category, out var items) && items.Contains(id.itemID);

            internal static void RaiseActivated(CustomizationID id) => OnCustomizationItemActivated?.Invoke(id);
        }

        public static class Utils
        {
            public static void SendAnalyticsEvent(string eventName, params AnalyticsParamData[] parameters) =>
                Tell("HApi SendAnalyticsEvent " + eventName +
                     string.Concat(parameters.Select(p => $" {p.name}={p.value}")));

            public static bool IsCustomRewardAdReady() => true;

            /// <summary>
            /// Reports the ad watched, unless the host said the next one is closed early.
            /// </summary>
            public static void ShowCustomRewardAd(Action<bool> onResult)
            {
                bool watched = !State.NextAdClosedEarly;
                State.NextAdClosedEarly = false;
                Tell("HApi ShowCustomRewardAd " + (watched ? "watched" : "closed early"));
                onResult(watched);
            }
        }
    }

    /// <summary>
    /// What the platform keeps for this player; all but the host's settings go to the save file.
    /// </summary>
    internal class PlatformState
    {
        public string CustomSave;
        public int BestScore;
        public int SoftCurrency;
        public Dictionary<string, string> ActiveItems = new Dictionary<string, string> { { "Skins", "0" } };
        public Dictionary<string, List<string>> UnlockedItems =
            new Dictionary<string, List<string>> { { "Skins", new List<string> { "0" } } };
        public List<string> Letters = new List<string>();

        [System.Text.Json.Serialization.JsonIgnore] public string File;
        [System.Text.Json.Serialization.JsonIgnore] public GameObject LetterPrefab;
        [System.Text.Json.Serialization.JsonIgnore] public bool NextAdClosedEarly;
        [System.Text.Json.Serialization.JsonIgnore] public List<string> Log = new List<string>();
    }
}

namespace HFramework
{
    using HFramework.API;

    /// <summary>
    /// The host's side of the platform stand-in: where the save lives, the letter prefab, and the
    /// platform events a player's device would raise.
    /// </summary>
    public static class PlatformHost
    {
        /// <summary>
        /// A fresh platform, resuming from the save file when it exists.
        /// </summary>
        public static void Start(string saveFile, GameObject letterPrefab)
        {
            HApi.State = saveFile != null && File.Exists(saveFile)
                ? JsonSerializer.Deserialize<PlatformState>(File.ReadAllText(saveFile), HApi.Json)
                : new PlatformState();
            HApi.State.File = saveFile;
            HApi.State.LetterPrefab = letterPrefab;
        }

        /// <summary>
        /// Every line the platform was told, in order.
        /// </summary>
        public static IReadOnlyList<string> Log => HApi.State.Log;

        public static void Pause(bool paused) => HApi.Gameplay.RaisePause(paused);

        public static void Continue() => HApi.Gameplay.RaiseContinue();

        public static void CloseNextAdEarly() => HApi.State.NextAdClosedEarly = true;

        /// <summary>
        /// The shop unlocks the item and makes it the active one of its category.
        /// </summary>
        public static void UnlockAndActivate(string category, string itemID)
        {
            if (!HApi.State.UnlockedItems.TryGetValue(category, out var items))
            {
                HApi.State.UnlockedItems[category] = items = new List<string>();
            }

            if (!items.Contains(itemID))
            {
                items.Add(itemID);
            }

            HApi.State.ActiveItems[category] = itemID;
            HApi.Store();
            HApi.Economy.RaiseActivated(new CustomizationID(category, itemID));
        }
    }
}
