/*
 * Saves and loads one player snapshot as JSON in the persistent data folder. Data reads the file
 * again on every access.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Serializable so that JsonUtility can write and read these public fields.
/// </summary>
[System.Serializable]
public class GameData {

    public Vector3 playerPosition;
    public Vector3 playerRotation;
    public float playerHealth;
    public int playerXp;
    public string playerName;

}

public static class GameSaver {
    private const string FileName = "save.json";
    /// <summary>
    /// Built once, when the class is first used.
    /// </summary>
    private static readonly string DataPath = Path.Combine(Application.persistentDataPath, FileName);
    public static GameData Data {
        get {
            // When no file exists, Load returns null and the last loaded data is kept. After
            // Clear, Data still returns the earlier snapshot.
            _data = Load() ?? _data;
            return _data;
        }
    }
    private static GameData _data;
    public static void Save(Player player) {
        Transform transform = player.transform;
        Save(new GameData() {
            playerPosition=transform.position,
            playerRotation=transform.eulerAngles,
            playerHealth=player.health,
            playerXp=player.Xp,
            playerName=player.PlayerName
        });
    }
    public static void Save(GameData data) {
        // CreateText replaces any existing file, so only one save exists at a time.
        using (var writer = File.CreateText(DataPath)) {
            var json = JsonUtility.ToJson(data);
            writer.Write(json);
        }
        
        NotificationManager.Create("Game saver", "The game has saved successfully!");
    }
    public static GameData Load() {
        // Callers must handle null when nothing has been saved yet.
        if (!File.Exists(DataPath)) { return null; }
        using (var reader = File.OpenText(DataPath)) {
            return JsonUtility.FromJson<GameData>(reader.ReadToEnd());
        }
    }
    public static void Clear() {
        if (File.Exists(DataPath)) { File.Delete(DataPath); }
        NotificationManager.Create("Game saver", "The game save was successfully deleted");
    }
}
