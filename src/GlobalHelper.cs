using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Shared helpers: spawning prefabs and script objects, snapping points onto the terrain, time
/// and size formatting, shop sprites, the gun money rules and the text form of saved collections.
/// </summary>
public static class GlobalHelper
{
    /// <summary>
    /// Height above a point from which TerrainFloor looks down for the ground, and how far.
    /// </summary>
    private const float terrainRayHeight = 1000f;
    private const float terrainRayLength = 2000f;

    private static readonly JsonSerializerOptions jsonOptions = CreateJsonOptions();

    #region Spawning

    /// <summary>
    /// A new object named after the script, holding only that script, under parent.
    /// </summary>
    public static T SpawnScriptInstance<T>(Transform parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Instantiates the prefab under parent at the given local position.
    /// </summary>
    public static GameObject SpawnLocal(Object prefab, Transform parent, Vector3 localPosition)
    {
        Object clone = Object.Instantiate(prefab, parent);
        GameObject go = clone as GameObject;
        if (go == null)
            go = ((Component)clone).gameObject;
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Instantiates the Resources prefab under parent at the given local position and returns its
    /// T component.
    /// </summary>
    public static T SpawnLocal<T>(string prefabName, Transform parent, Vector3 localPosition) where T : Component
    {
        return SpawnLocal(Resources.Load(prefabName), parent, localPosition).GetComponent<T>();
    }

    /// <summary>
    /// Instantiates the Resources prefab at the scene root, at the given position, and returns its
    /// T component.
    /// </summary>
    public static T Spawn<T>(string prefabName, Vector3 position) where T : Component
    {
        GameObject go = SpawnLocal(Resources.Load(prefabName), null, position);
        return go.GetComponent<T>();
    }

    #endregion

    #region Geometry

    public static Vector3 TerrainFloor(Vector3 position)
    {
        return TerrainFloor(position, 0f);
    }

    /// <summary>
    /// The ground right below or above the point, raised by offset. Where no terrain is found the
    /// point is returned unchanged.
    /// </summary>
    public static Vector3 TerrainFloor(Vector3 position, float offset)
    {
        RaycastHit hit;
        if (Physics.Raycast(position + Vector3.up * terrainRayHeight, Vector3.down, out hit, terrainRayLength, LayerMask.GetMask("Terrain")))
        {
            return hit.point + Vector3.up * offset;
        }
        return position;
    }

    /// <summary>
    /// Distance on the ground plane, ignoring height.
    /// </summary>
    public static float GetDistanceXZ(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dz = a.z - b.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    /// <summary>
    /// Maps value linearly from the old range onto the new one; values outside are extrapolated.
    /// </summary>
    public static float ConvertRange(float oldMin, float oldMax, float newMin, float newMax, float value)
    {
        if (Mathf.Approximately(oldMax, oldMin))
            return newMin;
        return newMin + (value - oldMin) * (newMax - newMin) / (oldMax - oldMin);
    }

    /// <summary>
    /// Signed angle in degrees, on the ground plane, from the forward of self to the direction of
    /// target: 0 straight ahead, positive to the right, negative to the left.
    /// </summary>
    public static float AngleDir(Transform self, Transform target)
    {
        Vector3 forward = self.forward;
        Vector3 direction = target.position - self.position;
        float cross = forward.z * direction.x - forward.x * direction.z;
        float dot = forward.x * direction.x + forward.z * direction.z;
        return (float)Math.Atan2(cross, dot) * Mathf.Rad2Deg;
    }

    #endregion

    #region Formatting

    /// <summary>
    /// Countdown text, MM:SS below an hour and HH:MM:SS from an hour up.
    /// </summary>
    public static string FormatTime(float seconds)
    {
        return PlaytimeTimer.FormatTime(seconds);
    }

    /// <summary>
    /// Size with a unit: si uses powers of 1000 (kB, MB), otherwise powers of 1024 (KiB, MiB).
    /// For example 1536 gives "1.5 KiB", and "1.5 kB" with si.
    /// </summary>
    public static string HumanReadableByteCount(long bytes, bool si)
    {
        int unit = si ? 1000 : 1024;
        if (bytes < unit)
            return bytes + " B";
        int exp = (int)(Math.Log(bytes) / Math.Log(unit));
        string prefix = (si ? "kMGTPE" : "KMGTPE")[exp - 1] + (si ? string.Empty : "i");
        return string.Format(CultureInfo.InvariantCulture, "{0:0.0} {1}B", bytes / Math.Pow(unit, exp), prefix);
    }

    #endregion

    #region Shop

    /// <summary>
    /// Shop picture of an item by its purchase item id (diamonds, gold, energy or a boost) and
    /// its picture index; null for other ids or index -1.
    /// </summary>
    public static Sprite GetIAPSprite(int itemID, int spriteID)
    {
        if (spriteID < 0)
            return null;

        switch (itemID)
        {
            case Constants.DIAMOND_ID:
                return SpriteManager.Instance.GetDiamondIAPSprite(spriteID);
            case Constants.GOLD_ID:
                return SpriteManager.Instance.GetGoldIAPSprite(spriteID);
            case Constants.ENERGY_ID:
                return SpriteManager.Instance.GetEnergyIAPSprite(spriteID);
            default:
                return SpriteFourManager.Instance.GetItem(itemID, spriteID);
        }
    }

    /// <summary>
    /// Diamond price of the cheapest boost in the shop; 0 when no boost is sold for diamonds.
    /// </summary>
    public static int GetBoostsMinPrice()
    {
        string diamonds = Constants.DIAMOND_ID.ToString();
        int minPrice = int.MaxValue;
        foreach (ShopItemData item in GameDataHolder.shopSpecialItems.Values)
        {
            if (item.shopItemCostCurrencyID == diamonds && item.shopItemCost < minPrice)
            {
                minPrice = Mathf.CeilToInt(item.shopItemCost);
            }
        }
        return minPrice == int.MaxValue ? 0 : minPrice;
    }

    /// <summary>
    /// True when gold is what keeps the player from the next gun: the next gold gun is unlocked
    /// on the player's map tier but costs more gold than the player has.
    /// </summary>
    public static bool BestGunCashCondition()
    {
        int group = GetNextGunGroup();
        if (group == -1)
            return false;

        Gun gun = GameDataHolder.GetGun(group * Constants.gunUpgradeCount + 1);
        return gun.mapLockMin <= PlayerData.latestTier && PlayerData.gold < gun.cost1Quant;
    }

    /// <summary>
    /// Gun group whose current level deals the most damage among the owned guns; -1 when none is
    /// owned.
    /// </summary>
    public static int GetGunWithHighestDmg()
    {
        int bestGroup = -1;
        int bestDamage = int.MinValue;
        for (int group = 0; group < Constants.gunCount; group++)
        {
            int level = PlayerData.GetOwnedGun(group);
            if (level <= 0)
                continue;

            int damage = GameDataHolder.GetGun(group * Constants.gunUpgradeCount + level).damage;
            if (damage > bestDamage)
            {
                bestDamage = damage;
                bestGroup = group;
            }
        }
        return bestGroup;
    }

    /// <summary>
    /// "true" when the player has the gold for the next gun, "false" when not, "none" when every
    /// gold gun is owned.
    /// </summary>
    public static string NextGunPurchaseAvailability()
    {
        int group = GetNextGunGroup();
        if (group == -1)
            return "none";

        return PlayerData.gold >= GameDataHolder.GetGun(group * Constants.gunUpgradeCount + 1).cost1Quant ? "true" : "false";
    }

    /// <summary>
    /// Gold still missing for the next gun; 0 when it is affordable or every gold gun is owned.
    /// </summary>
    public static int NextGunRemainingMoney()
    {
        int group = GetNextGunGroup();
        if (group == -1)
            return 0;

        return Mathf.Max(GameDataHolder.GetGun(group * Constants.gunUpgradeCount + 1).cost1Quant - PlayerData.gold, 0);
    }

    /// <summary>
    /// The first gold gun, in the order of Constants.normalGunArray, that the player does not own
    /// yet; -1 when all are owned.
    /// </summary>
    private static int GetNextGunGroup()
    {
        for (int i = 0; i < Constants.normalGunArray.Length; i++)
        {
            int group = Constants.normalGunArray[i];
            if (PlayerData.GetOwnedGun(group) <= 0)
                return group;
        }
        return -1;
    }

    #endregion

    #region Saved collections

    /// <summary>
    /// JSON text of a collection kept in the prefs; empty for null.
    /// </summary>
    public static string ObjectToStr(object obj)
    {
        if (obj == null)
            return string.Empty;
        return JsonSerializer.Serialize(obj, obj.GetType(), jsonOptions);
    }

    /// <summary>
    /// Reads back what ObjectToStr wrote; empty or unreadable text gives the default (null).
    /// </summary>
    public static T StrToObject<T>(string str)
    {
        if (string.IsNullOrEmpty(str))
            return default(T);

        try
        {
            return JsonSerializer.Deserialize<T>(str, jsonOptions);
        }
        catch (JsonException e)
        {
            Debug.LogError("StrToObject<" + typeof(T).Name + ">: " + e.Message);
            return default(T);
        }
    }

    private static JsonSerializerOptions CreateJsonOptions()
    {
        JsonSerializerOptions options = new JsonSerializerOptions();
        options.Converters.Add(new LimitedQueueConverterFactory());
        return options;
    }

    /// <summary>
    /// LimitedConcurrentQueue has no parameterless constructor and a private Size, so it is
    /// written as {"Size":n,"Items":[...]} and rebuilt through its constructor.
    /// </summary>
    private sealed class LimitedQueueConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeToConvert.IsGenericType && typeToConvert.GetGenericTypeDefinition() == typeof(LimitedConcurrentQueue<>);
        }

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            Type itemType = typeToConvert.GetGenericArguments()[0];
            return (JsonConverter)Activator.CreateInstance(typeof(LimitedQueueConverter<>).MakeGenericType(itemType));
        }
    }

    private sealed class LimitedQueueConverter<TItem> : JsonConverter<LimitedConcurrentQueue<TItem>>
    {
        private sealed class Data
        {
            public int Size { get; set; }
            public List<TItem> Items { get; set; }
        }

        public override LimitedConcurrentQueue<TItem> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            Data data = JsonSerializer.Deserialize<Data>(ref reader, options);
            if (data == null)
                return null;

            LimitedConcurrentQueue<TItem> queue = new LimitedConcurrentQueue<TItem>(data.Size);
            if (data.Items != null)
            {
                foreach (TItem item in data.Items)
                {
                    queue.Enqueue(item);
                }
            }
            return queue;
        }

        public override void Write(Utf8JsonWriter writer, LimitedConcurrentQueue<TItem> value, JsonSerializerOptions options)
        {
            Data data = new Data { Size = value.Size, Items = new List<TItem>(value) };
            JsonSerializer.Serialize(writer, data, options);
        }
    }

    #endregion
}
