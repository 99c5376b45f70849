/*
 * Tests the circles effect, logo placement and map info popup by driving them through the
 * LogicTests helpers, which build entities with their art and step the game loop. The circle test
 * counts green circles under an entity's art while the effect runs, after it is removed, and after
 * a level unload. The popup test seeds profile values for the newbie mode, then reads back the
 * popup's non-empty texts.
 */
using System;
using System.IO;
using System.Linq;
using dracula;
using dracula.ui;
using Gameplay;
using ni.camera;
using ni.config;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using UnityEngine;
using Xunit;

namespace Dracula.Tests
{
	public class UIHelperTests
	{
		/// <summary>
		/// Counts only direct children of the art named "circle_green", so circles placed anywhere
		/// else are not counted.
		/// </summary>
		private static int circlesOn(BaseObject art) => art.getChildren().Count(c => c.name == "circle_green");

		[Fact]
		public void CirclesEffectRunsCirclesOnTheEntityUntilRemoved()
		{
			var entity = (EntityObject)LogicTests.entity("circlesTarget", "{\"name\":\"circlesTarget\",\"role\":\"circlesTarget\",\"mesh\":\"house\"}");
			var art = LogicTests.art(entity);

			DraculaUIHelper.addCirclesEffect(entity, null, 3);
			LogicTests.frames(2);
			Assert.Equal(1, circlesOn(art));
			LogicTests.frames(30);
			Assert.Equal(2, circlesOn(art));

			DraculaUIHelper.removeCirclesEffect(entity);
			LogicTests.frames(25);
			// Removing the effect leaves the circles already shown in place; they are still there
			// 25 steps later and gone after 150 more.
			Assert.Equal(2, circlesOn(art));
			LogicTests.frames(150);
			Assert.Equal(0, circlesOn(art));

			// the level unloads while a circle fades: the circle goes back to the pool once, so two later circles are two objects
			DraculaUIHelper.addCirclesEffect(entity, null, 1);
			LogicTests.frames(2);
			GameContext.eventsManager.fireEvent(new LevelUnLoadedEvent());
			LogicTests.frames(200);
			var other = (EntityObject)LogicTests.entity("circlesTarget");
			DraculaUIHelper.addCirclesEffect(entity, null, 1);
			DraculaUIHelper.addCirclesEffect(other, null, 1);
			LogicTests.frames(2);
			// One circle on each entity shows the pooled circle was not handed out to both
			// targets.
			Assert.Equal(1, circlesOn(art));
			Assert.Equal(1, circlesOn(LogicTests.art(other)));
		}

		[Fact]
		public void LogoSitsAtTheLeftEdgeOfTheGameArea()
		{
			var logo = BaseObject.createObject<MeshAnimatorObject>();
			logo.setMesh(ni.utils.str.Str.create("logo"));
			DraculaUIHelper.setLogoPosition(logo);
			// The expected x puts the logo's left edge on the camera's left edge: minimum x plus
			// half the logo width, to 2 decimals.
			Assert.Equal(CameraUtils.getMinX() + logo.getBoundsSize().x / 2, logo.transform.localPosition.x, 2);
		}

		[Fact]
		public void MapInfoPopupShowsPlaysOfPassedLevelsAndLocksLaterOnes()
		{
			// A new GUID-named temp folder keeps this test from reading profile values saved by
			// other runs.
			Environment.SetEnvironmentVariable("DRACULA_DATA_DIR", Path.Combine(Path.GetTempPath(), "dracula-map-" + Guid.NewGuid().ToString("N")));
			GameContext.userProfiles = new ProfileStorage();
			GameContext.setDifficulty(0, DraculaStrings.str_newbie, true, true);
			GameContext.setGameplayMode(DraculaStrings.str_newbie);
			// The "newbie_" prefix on each key matches the gameplay mode chosen just above.
			GameContext.userProfiles.setValue("newbie_COMPLETED_LEVEL_1", true);
			GameContext.userProfiles.setValue("newbie_PLAY_TIMES_LEVEL_1", 3);
			// 75000 is shown as "1:15", so it is read as milliseconds: 75 s is 1 minute 15
			// seconds.
			GameContext.userProfiles.setValue("newbie_BEST_TIME_LEVEL_1", 75000);

			var popup = BaseObject.createObject<MapInfoPopup>();
			popup.initialize(0, 0, 0f);
			string texts() => string.Join("|", popup.GetComponentsInChildren<TextObjectTMP>().Select(t => t.getText()).Where(t => t != ""));

			popup.setTexts(1);
			Assert.Equal("Level 1|Played: 3|Best time: 1:15", texts());
			popup.setTexts(3);
			// No completion is stored for level 3, so only its title is shown.
			Assert.Equal("Level 3", texts());
		}
	}
}
