using UnityEngine;

/// <summary>
/// One skill of a crew member: bought when the member reaches its level (Tripulation's
/// skillLevels), it gives its value to the stat its type names.
/// </summary>
[System.Serializable]
public class CrewSkills {

	public enum SkillType
	{
		DPS,		// this member's DPS, +value (0.5 = +50%)
		GDPS,		// every member's DPS, +value
		GTAP,		// tap damage, +value
		DPSTOTAP,	// part of the DPS added to the tap damage, value / 10 (0.4 = 4%)
		GOLD,		// gold, +value
		CHC,		// critical chance, +value points
		CHD,		// critical damage, +value times
		EVO,		// the member evolves: this member's DPS, +value
		SOCKET		// an empty slot, only shown
	}

	private SkillType skillType;
	private float value;

	public CrewSkills(SkillType _skillType, float _value)
	{
		skillType = _skillType;
		value = _value;
	}

	public SkillType GetSkillType()
	{
		return skillType;
	}

	public float GetDps()
	{
		return (skillType == SkillType.DPS || skillType == SkillType.EVO) ? value : 0;
	}

	public float GetGlobalDps()
	{
		return skillType == SkillType.GDPS ? value : 0;
	}

	public float GetGlobalTap()
	{
		return skillType == SkillType.GTAP ? value : 0;
	}

	public float GetDpsConverted()
	{
		return skillType == SkillType.DPSTOTAP ? value : 0;
	}

	public float GetGold()
	{
		return skillType == SkillType.GOLD ? value : 0;
	}

	public float GetCriticalChance()
	{
		return skillType == SkillType.CHC ? value : 0;
	}

	public float GetCriticalDamage()
	{
		return skillType == SkillType.CHD ? value : 0;
	}
}
