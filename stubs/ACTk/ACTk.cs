// Stand-in for the Anti-Cheat Toolkit (ACTk): the Obscured types hold their plain value; ObscuredPrefs keeps
// its keys under the same names in UnityEngine.PlayerPrefs (longs and doubles as invariant strings, bools as ints).
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		int v;
		public ObscuredInt(int value) { v = value; }
		/// <summary>
		/// Does nothing in this stub, where values are held plain; in ACTk it changes the crypto
		/// key used to encrypt ObscuredInt values.
		/// </summary>
		public static void SetNewCryptoKey(int newKey) { }
		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt value) => value.v;
		public static ObscuredInt operator ++(ObscuredInt a) => new ObscuredInt(a.v + 1);
		public override bool Equals(object obj) => obj is ObscuredInt o && o.v == v;
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v.ToString();
	}

	public struct ObscuredUInt
	{
		uint v;
		public ObscuredUInt(uint value) { v = value; }
		public static implicit operator ObscuredUInt(uint value) => new ObscuredUInt(value);
		public static implicit operator uint(ObscuredUInt value) => value.v;
		public override bool Equals(object obj) => obj is ObscuredUInt o && o.v == v;
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v.ToString();
	}

	public struct ObscuredLong
	{
		long v;
		public ObscuredLong(long value) { v = value; }
		public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
		public static implicit operator long(ObscuredLong value) => value.v;
		public override bool Equals(object obj) => obj is ObscuredLong o && o.v == v;
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v.ToString();
	}

	public struct ObscuredFloat
	{
		float v;
		public ObscuredFloat(float value) { v = value; }
		public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
		public static implicit operator float(ObscuredFloat value) => value.v;
		public override bool Equals(object obj) => obj is ObscuredFloat o && o.v.Equals(v);
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v.ToString();
	}

	public struct ObscuredDouble
	{
		double v;
		public ObscuredDouble(double value) { v = value; }
		public static implicit operator ObscuredDouble(double value) => new ObscuredDouble(value);
		public static implicit operator double(ObscuredDouble value) => value.v;
		public override bool Equals(object obj) => obj is ObscuredDouble o && o.v.Equals(v);
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v.ToString();
	}

	public struct ObscuredBool
	{
		bool v;
		public ObscuredBool(bool value) { v = value; }
		public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
		public static implicit operator bool(ObscuredBool value) => value.v;
		public override bool Equals(object obj) => obj is ObscuredBool o && o.v == v;
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v.ToString();
	}

	public sealed class ObscuredString
	{
		readonly string v;
		public ObscuredString(string value) { v = value; }
		public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
		public static implicit operator string(ObscuredString value) => value?.v;
		public override bool Equals(object obj) => obj is ObscuredString o && o.v == v;
		public override int GetHashCode() => v.GetHashCode();
		public override string ToString() => v;
	}

	public static class ObscuredPrefs
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
		public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);
		public static void DeleteAll() => PlayerPrefs.DeleteAll();

		public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
		public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(key, defaultValue);
		public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);
		public static float GetFloat(string key, float defaultValue = 0f) => PlayerPrefs.GetFloat(key, defaultValue);
		public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
		public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);
		public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
		public static bool GetBool(string key, bool defaultValue = false) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;

		public static void SetLong(string key, long value) => PlayerPrefs.SetString(key, value.ToString(Inv));
		public static long GetLong(string key, long defaultValue = 0)
		{
			long r;
			return HasKey(key) && long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, Inv, out r) ? r : defaultValue;
		}

		public static void SetDouble(string key, double value) => PlayerPrefs.SetString(key, value.ToString("R", Inv));
		public static double GetDouble(string key, double defaultValue = 0)
		{
			double r;
			return HasKey(key) && double.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Float, Inv, out r) ? r : defaultValue;
		}
	}
}
