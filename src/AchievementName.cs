/*
 * Achievement identifiers numbered from 1: four chapter clears, match use, and three causes of
 * death.
 */
using UnityEngine;

public enum AchievementName{
	ClearChapter1 = 1,
	ClearChapter2,
	ClearChapter3,
	ClearChapter4,
	UseMatch,
	DieByZombie,
	DieByTrap,
	DieByFalling
}
