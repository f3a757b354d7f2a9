/*
 * xUnit gives each test a fresh BattlePVPRecord prepared by CreateBattleRecord, and the private
 * hero lists are read through TestHost.Field. Heroes land in a side's list in the order
 * InitHeroBattleData is called, so indexes follow call order. The tests check cell coordinates,
 * target choice by steps and row, the passing over of dead heroes, and a target of 0 when none
 * qualifies.
 */
using System.Collections.Generic;
using UI.Model;
using UnityEngine;
using Xunit;

public class BattleTests {
	BattlePVPRecord record = new BattlePVPRecord();

	public BattleTests() {
		record.CreateBattleRecord();
	}

	HeroBattleData Hero(string list, int index) {
		return TestHost.Field<List<HeroBattleData>>(record, list)[index];
	}

	[Fact]
	public void HeroesGetTheirCubesOnTheTwelveBySixMap() {
		record.InitHeroBattleData(1, 1, 10f, 100f, 0f, 0f, 1f);
		record.InitHeroBattleData(2, 14, 10f, 100f, 0f, 0f, 1f);
		record.InitHeroBattleData(2, 72, 10f, 100f, 0f, 0f, 1f);

		// On the 12-wide map position 1 is cell (0,0), 14 is (13 % 12, 13 / 12) = (1,1), and 72,
		// the last cell, is (11,5).
		Assert.Equal(new Vector2(0f, 0f), Hero("_listHeroDataLeft", 0).cube);
		Assert.Equal(new Vector2(1f, 1f), Hero("_listHeroDataRight", 0).cube);
		Assert.Equal(new Vector2(11f, 5f), Hero("_listHeroDataRight", 1).cube);
	}

	[Fact]
	public void LeftHeroTargetsTheNearestRightHeroPreferringItsRow() {
		record.InitHeroBattleData(1, 14, 10f, 100f, 0f, 0f, 1f);
		record.InitHeroBattleData(2, 43, 10f, 100f, 0f, 0f, 1f); // 7 steps
		record.InitHeroBattleData(2, 40, 10f, 100f, 0f, 0f, 1f); // 4 steps, another row
		record.InitHeroBattleData(2, 18, 10f, 100f, 0f, 0f, 1f); // 4 steps, the same row
		record.InitHeroBattleData(2, 51, 10f, 100f, 0f, 0f, 1f); // 4 steps, another row

		Assert.Equal(18, record.selectTarget(Hero("_listHeroDataLeft", 0)));
	}

	[Fact]
	public void TargetRules() {
		record.InitHeroBattleData(1, 14, 10f, 100f, 0f, 0f, 1f);
		record.InitHeroBattleData(1, 13, 10f, 100f, 0f, 0f, 1f);
		record.InitHeroBattleData(2, 16, 10f, 0f, 0f, 0f, 1f);
		record.InitHeroBattleData(2, 20, 10f, 100f, 0f, 0f, 1f);

		// the dead nearest enemy is passed over
		Assert.Equal(20, record.selectTarget(Hero("_listHeroDataLeft", 0)));
		// a right hero targets the left side
		Assert.Equal(14, record.selectTarget(Hero("_listHeroDataRight", 1)));
		// no living enemy
		Hero("_listHeroDataRight", 1).life = 0f;
		Assert.Equal(0, record.selectTarget(Hero("_listHeroDataLeft", 0)));

		HeroBattleData right = Hero("_listHeroDataRight", 1);
		record.ClearHeroBattleData();
		// After ClearHeroBattleData, a hero kept from before still expects 0, since no left heroes
		// remain.
		Assert.Equal(0, record.selectTarget(right));
	}
}
