/*
 * Tests the game's logic helper: star counts from level times, upgrade levels from role names, and
 * purchase, evidence and criminal-tag flags kept in the user profiles. It also covers the coin
 * text and the goods and variables read out of a descriptor's feature actions, using helpers
 * borrowed from LogicTests.
 */
using System;
using System.IO;
using dracula.logic;
using Gameplay;
using ni.game.based.text;
using ni.game.logic.features;
using ni.utils.str;
using Xunit;
using static Dracula.Tests.LogicTests;

namespace Dracula.Tests
{
	public class DraculaLogicHelperTests
	{
		/// <summary>
		/// Profile keys are the levels key prefix plus a suffix, the form the helper is expected to
		/// read.
		/// </summary>
		private static string key(string suffix) => GameContext.getLevelsKeyPrefix() + suffix;

		public DraculaLogicHelperTests()
		{
			// Each test points the data directory to a new temp folder and deletes the registered
			// profiles file, so saved settings do not carry over between tests.
			Environment.SetEnvironmentVariable("DRACULA_DATA_DIR", Path.Combine(Path.GetTempPath(), "dracula-logic-" + Guid.NewGuid().ToString("N")));
			GameContext.userProfiles.deleteRegisteredProfilesFile();
		}

		[Fact]
		public void StarsFollowTheLevelsStarTimes()
		{
			var castle = level("{\"levelNum\":7,\"star1Time\":120,\"star2Time\":90,\"star3Time\":60}");
			// A star is earned when the time is below its threshold. 59 is under 60 for three
			// stars, 60 is only under 90 for two, 90 is under 120 for one, and 120 earns none.
			Assert.Equal(3, DraculaLogicHelper.getLevelStarsAmount(59, castle));
			Assert.Equal(2, DraculaLogicHelper.getLevelStarsAmount(60, castle));
			Assert.Equal(1, DraculaLogicHelper.getLevelStarsAmount(90, castle));
			Assert.Equal(0, DraculaLogicHelper.getLevelStarsAmount(120, castle));
		}

		[Fact]
		public void UpgradeLevelComesFromTheRoleOfABuilding()
		{
			// The number after the underscore gives the level, with _ruin allowed after it, and
			// _12 is expected to give 0. For entities the role type must be building; the same
			// suffix on a character gives 0.
			Assert.Equal(1, DraculaLogicHelper.getUpgradeLevel(S("Town_1")));
			Assert.Equal(2, DraculaLogicHelper.getUpgradeLevel(S("Town_2_ruin")));
			Assert.Equal(3, DraculaLogicHelper.getUpgradeLevel(S("Town_3")));
			Assert.Equal(0, DraculaLogicHelper.getUpgradeLevel(S("Town_12")));
			Assert.Equal(2, DraculaLogicHelper.getUpgradeLevel(entity("ulMill_2", "{\"role\":\"ulMill_2\",\"roleType\":\"building\"}")));
			Assert.Equal(0, DraculaLogicHelper.getUpgradeLevel(entity("ulBat_2", "{\"role\":\"ulBat_2\",\"roleType\":\"character\"}")));
		}

		[Fact]
		public void ShopItemsEvidenceAndCriminalTagsAreReadAndWrittenInTheSettings()
		{
			Assert.False(DraculaLogicHelper.isShopItemPurchased(4));
			// A purchase is stored as the int 1, while evidence and criminal tags are stored as
			// true.
			GameContext.userProfiles.setValue(key("_SHOP_ITEM_PURCHASED_4"), 1);
			Assert.True(DraculaLogicHelper.isShopItemPurchased(4));

			Assert.False(DraculaLogicHelper.isEvidenceFound("2"));
			GameContext.userProfiles.setValue(key("_EVIDENCE_FOUND_2"), true);
			Assert.True(DraculaLogicHelper.isEvidenceFound("2"));
			GameContext.userProfiles.setValue(key("_CRIMINAL_TAG_FOUND_3"), true);
			Assert.True(DraculaLogicHelper.isCriminalTagFound(3));
			Assert.False(DraculaLogicHelper.isCriminalTagFound(4));

			Assert.False(DraculaLogicHelper.isCriminalTagWasShown(5));
			DraculaLogicHelper.setCriminalTagShown(5);
			Assert.True(DraculaLogicHelper.isCriminalTagWasShown(5));
			// Reloading the profiles registry must keep the shown flag.
			GameContext.userProfiles.initializeRegistry();
			Assert.True(DraculaLogicHelper.isCriminalTagWasShown(5));

			GameContext.gameVariableRegistry.getVariable(S("evidence1")).setValue(2);
			GameContext.gameVariableRegistry.getVariable(S("criminalTag6")).setValue(3);
			// Evidence and tag values are game variables named evidence or criminalTag followed by
			// the number.
			Assert.Equal(2, DraculaLogicHelper.getEvidenceVariableValue(1));
			Assert.Equal(3, DraculaLogicHelper.getCriminalTagVariableValue(6));
		}

		[Fact]
		public void TotalCoinsTextShowsTheShopPoints()
		{
			GameContext.userProfiles.setValue(key("_SHOP_POINTS"), 1250);
			var text = ni.game.based.BaseObject.createObject<TextObjectTMP>();
			DraculaLogicHelper.setTotalCoinsText(text);
			// The text must be the number as formatInt renders it, whatever separators it adds,
			// and still contain its last digits.
			Assert.Equal(StringUtils.formatInt(1250), text.getText());
			Assert.Contains("250", text.getText());
			DraculaLogicHelper.setTotalCoinsText(null);
		}

		[Fact]
		public void PurchasedGoodsAndChangedVariablesComeFromTheFeaturesActions()
		{
			var descriptor = new ni.game.logic.GameObjectDescriptor();
			descriptor.loadFromJson(ni.serialization.JsonSerializer.parse("{\"role\":\"pgShop\",\"features\":[{\"name\":\"actorWork\",\"actions\":[" + add("pgBlood", 4) + "," + add("pgWood", 2) + "]," +
				"\"returnedToBase\":{\"name\":\"returnedToBase\",\"actions\":[" + add("pgCoins", 3) + "]}}]}"));
			var work = (ActorWorkFeature)descriptor.getFeature(S("actorWork"));
			// The nested returnedToBase feature's action gives the purchased quantity 3. The first
			// changed variable of actorWork is pgBlood, a named lookup finds pgWood with its 2,
			// and a feature the descriptor lacks gives null.
			Assert.Equal(3, DraculaLogicHelper.getPurchasedGoodsQuantity(work));
			Assert.Equal("pgBlood", DraculaLogicHelper.getFirstChangedVariable(descriptor, S("actorWork")).getName().String);
			Assert.Equal(2, (int)DraculaLogicHelper.getFirstChangedVariable(descriptor, S("actorWork"), S("pgWood")).getValue());
			Assert.Null(DraculaLogicHelper.getFirstChangedVariable(descriptor, S("patrol")));
		}
	}
}
