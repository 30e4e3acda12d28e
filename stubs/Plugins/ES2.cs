// Small replacement of the outside save library (ES2, ES2Settings), written from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>Where and how ES2 keeps values.</summary>
public class ES2Settings
{
	public enum SaveLocation { File, PlayerPrefs }

	public SaveLocation saveLocation = SaveLocation.File;
	/// <summary>Files only: the file content is encrypted with encryptionPassword (AES).</summary>
	public bool encrypt;
	public string encryptionPassword = "";
}

/// <summary>
/// Saves and loads bool, int, float and string values. An id is "&lt;file&gt;?tag=&lt;key&gt;" (a tag inside a file;
/// one file holds many tags; a relative file lies in Application.persistentDataPath) or a bare name.
/// With the PlayerPrefs location the key is the tag, or the id when it has no tag.
/// </summary>
public static class ES2
{
	private const string kTagMark = "?tag=";
	private const string kUntagged = "";     // the entry of a file saved without a tag
	private const int kSaltSize = 16, kIvSize = 16, kKeySize = 32, kIterations = 10000;
	private static readonly Dictionary<string, byte[]> saltOfPassword = new Dictionary<string, byte[]>();
	private static readonly Dictionary<string, byte[]> derivedKeys = new Dictionary<string, byte[]>();

	public static bool Exists(string id, ES2Settings settings = null)
	{
		settings = settings ?? new ES2Settings();
		Split(id, out string file, out string tag);
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
			return PlayerPrefs.HasKey(tag ?? id);
		string path = FullPath(file);
		if (!File.Exists(path))
			return false;
		return tag == null || ReadFile(path, settings).ContainsKey(tag);
	}

	public static void Save<T>(T value, string id, ES2Settings settings = null)
	{
		settings = settings ?? new ES2Settings();
		Split(id, out string file, out string tag);
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
		{
			SaveToPlayerPrefs(value, tag ?? id);
			return;
		}
		string path = FullPath(file);
		// A tag is added to (or replaced in) the file; an untagged save replaces the whole file.
		var entries = tag != null && File.Exists(path) ? ReadFile(path, settings) : new Dictionary<string, string>();
		entries[tag ?? kUntagged] = Convert.ToString(value, CultureInfo.InvariantCulture);
		WriteFile(path, entries, settings);
	}

	public static T Load<T>(string id, ES2Settings settings = null)
	{
		settings = settings ?? new ES2Settings();
		Split(id, out string file, out string tag);
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
			return LoadFromPlayerPrefs<T>(tag ?? id);
		string path = FullPath(file);
		if (!File.Exists(path))
			throw new FileNotFoundException("ES2: no saved data at " + path, path);
		if (!ReadFile(path, settings).TryGetValue(tag ?? kUntagged, out string text))
			throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + path);
		return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
	}

	private static void Split(string id, out string file, out string tag)
	{
		int mark = id.IndexOf(kTagMark, StringComparison.Ordinal);
		file = mark < 0 ? id : id.Substring(0, mark);
		tag = mark < 0 ? null : id.Substring(mark + kTagMark.Length);
	}

	private static string FullPath(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	private static void SaveToPlayerPrefs<T>(T value, string key)
	{
		object v = value;
		if (v is bool b) PlayerPrefs.SetInt(key, b ? 1 : 0);
		else if (v is int i) PlayerPrefs.SetInt(key, i);
		else if (v is float f) PlayerPrefs.SetFloat(key, f);
		else PlayerPrefs.SetString(key, Convert.ToString(v, CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}

	private static T LoadFromPlayerPrefs<T>(string key)
	{
		if (!PlayerPrefs.HasKey(key))
			throw new KeyNotFoundException("ES2: no PlayerPrefs key '" + key + "'");
		object v;
		if (typeof(T) == typeof(bool)) v = PlayerPrefs.GetInt(key) != 0;
		else if (typeof(T) == typeof(int)) v = PlayerPrefs.GetInt(key);
		else if (typeof(T) == typeof(float)) v = PlayerPrefs.GetFloat(key);
		else v = Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T), CultureInfo.InvariantCulture);
		return (T)v;
	}

	// File content: JSON object of tag -> value text; encrypted as salt | IV | AES-CBC ciphertext,
	// the key derived from the password with PBKDF2 (SHA-256).
	private static Dictionary<string, string> ReadFile(string path, ES2Settings settings)
	{
		byte[] data = File.ReadAllBytes(path);
		if (settings.encrypt)
			data = Decrypt(data, settings.encryptionPassword);
		return JsonSerializer.Deserialize<Dictionary<string, string>>(data);
	}

	private static void WriteFile(string path, Dictionary<string, string> entries, ES2Settings settings)
	{
		byte[] data = JsonSerializer.SerializeToUtf8Bytes(entries);
		if (settings.encrypt)
			data = Encrypt(data, settings.encryptionPassword);
		string dir = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(dir))
			Directory.CreateDirectory(dir);
		File.WriteAllBytes(path, data);
	}

	private static byte[] Encrypt(byte[] plain, string password)
	{
		// One random salt per password for the run keeps repeated saves from re-deriving the key;
		// every write still gets a fresh random IV.
		byte[] salt;
		lock (saltOfPassword)
			if (!saltOfPassword.TryGetValue(password ?? "", out salt))
				saltOfPassword[password ?? ""] = salt = RandomNumberGenerator.GetBytes(kSaltSize);
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(password, salt);
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			var result = new byte[kSaltSize + kIvSize + cipher.Length];
			salt.CopyTo(result, 0);
			aes.IV.CopyTo(result, kSaltSize);
			cipher.CopyTo(result, kSaltSize + kIvSize);
			return result;
		}
	}

	private static byte[] Decrypt(byte[] data, string password)
	{
		byte[] salt = data.AsSpan(0, kSaltSize).ToArray();
		byte[] iv = data.AsSpan(kSaltSize, kIvSize).ToArray();
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(password, salt);
			return aes.DecryptCbc(data.AsSpan(kSaltSize + kIvSize), iv);
		}
	}

	private static byte[] DeriveKey(string password, byte[] salt)
	{
		string cacheKey = Convert.ToBase64String(salt) + "|" + password;
		lock (derivedKeys)
		{
			if (!derivedKeys.TryGetValue(cacheKey, out byte[] key))
				derivedKeys[cacheKey] = key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? ""), salt, kIterations, HashAlgorithmName.SHA256, kKeySize);
			return key;
		}
	}
}
