/*
 * Fills the map tooltip for a level: a title with two text lines chained beneath it.
 * createControls builds the two lines and anchors each to the one above it. setTexts(int) clears
 * them, then fills them from the user profile for the current gameplay mode if the level is
 * unlocked. onCreated links showing to the tutorial variable and removes that listener when the
 * popup is destroyed.
 */
using Gameplay;
using ni.game.based.text;
using ni.game.logic;
using ni.ui;
using ni.ui.alignment;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace dracula.ui
{
	public class MapInfoPopup : InfoPopupBase
	{
		static readonly Str str_TitleTextStyle = Str.create("BrushtypeSemiboldNormalWhite29_UnderlayDarkBlue");
		static readonly Str str_TextStyle = Str.create("BrushtypeSemiboldNormalYellow27_UnderlayBlack");
		static readonly Str LEVEL_NOT_AVAILABLE = Str.create("%level_not_available%");
		static readonly Str LEVEL_PLAYED_TIMES = Str.create("%level_played_times%");
		static readonly Str best_time_with_value = Str.create("%best_time_with_value%");
		/// <summary>
		/// Passed to initBackInfo before the base initialize runs.
		/// </summary>
		readonly Str myBackTexture = Str.create("Textures/ui/level/messagebarbg2");
		NITextContainer myPlayedTime;
		NITextContainer myBestTime;

		public void setTexts(int levelNumber)
		{
			//mode
			string gameplayMode = GameContext.getGameplayMode().String;

			//set level number
			myTitleHolder.Text.setText("%level_number%", levelNumber.ToString());
			// Cleared first, so a locked level never shows the stats of the level hovered before
			// it.
			myPlayedTime.Text.setText(string.Empty);
			myBestTime.Text.setText(string.Empty);

			//Lock level if a player does not pass it
			var value = GameContext.TranslationManager.getLocalizedString(LEVEL_NOT_AVAILABLE);
			// A level is unlocked up to and including the first level not yet passed, or whenever
			// both debug flags are on.
			if (levelNumber <= LogicHelper.getFirstNotPassedLevel() ||
				(GameRules.DebugShowLockedLevels() && GameRules.ShowLockedLevelsInfo()))
			{
				// Profile keys combine the mode and the level, for example the mode name followed
				// by "_PLAY_TIMES_LEVEL_5".
				var playTimes = GameContext.userProfiles.getValue(gameplayMode + "_PLAY_TIMES_LEVEL_" + levelNumber);
				value = string.Format(GameContext.TranslationManager.getLocalizedString(LEVEL_PLAYED_TIMES), StringUtils.formatInt(playTimes));
				myPlayedTime.Text.setText(value);
				// The best time is filled only in survival mode; otherwise that line stays empty.
				if (GameContext.isSurvivalMode())
				{
					value = string.Format(GameContext.TranslationManager.getLocalizedString(best_time_with_value), StringUtils.millisecondsToTimeString(GameContext.userProfiles.getValue(gameplayMode + "_BEST_TIME_LEVEL_" + levelNumber)));
					myBestTime.Text.setText(value);
				}
			} 
		}

		/// <summary>
		/// This overload sets all three lines directly and skips the profile lookup and the lock
		/// check.
		/// </summary>
		public void setTexts(string titleText, string firstText = "", string secondText = "")
		{
			myTitleHolder.Text.setText(titleText);
			myPlayedTime.Text.setText(firstText);
			myBestTime.Text.setText(secondText);
		}

		protected override void createControls()
		{
			myHorizontalIndent = 0.48f;
			base.createControls();

			//init labels
			myTitleHolder.Text.setFontStyle(str_TitleTextStyle);

			myPlayedTime = createObject<NITextContainer>();
			myPlayedTime.name = "myDescriptorHolder";
			myPlayedTime.HeightStep = 0.36f;
			var playedTimeText = myPlayedTime.Text;
			playedTimeText.setAlignment(NITextAlignmentOptions.Center);
			playedTimeText.setFontStyle(str_TextStyle);
			playedTimeText.setTextAsIs(string.Empty);
			playedTimeText.drawGizmos(Color.green);
			myPlayedTime.initSize();

			myBestTime = createObject<NITextContainer>();
			myBestTime.name = "myBestTime";
			myBestTime.HeightStep = 0.36f;
			var bestTimeText = myBestTime.Text;
			bestTimeText.setAlignment(NITextAlignmentOptions.Center);
			bestTimeText.setFontStyle(str_TextStyle);
			bestTimeText.setTextAsIs(string.Empty);
			bestTimeText.drawGizmos(Color.green);
			myBestTime.initSize();

			//add to content
			myContent.addChild(myPlayedTime);

			myContent.addChild(myBestTime);

			// Played time is anchored to the title and best time to played time, which stacks the
			// three lines.
			myContent.addLayout( new ConstraintBinding(myPlayedTime, myTitleHolder, Anchor.TOP, 0, 0));
			myContent.addLayout(new ConstraintBinding(myBestTime, myPlayedTime, Anchor.TOP, 0, 0));
		}

		protected override void onCreated()
		{
			var tutorialVar = GameContext.gameVariableRegistry.getVariable(SystemStrings.str_IsTutorialActive);
			var tutorialVarListenerId = tutorialVar.addValueListener(delegate (CalcVarBase calcVar, float oldValue, float newValue) {
				// The popup is allowed to show only while the tutorial variable is 0 or less.
				myIsShowEnabled = newValue <= 0;
			});
			addDestroyHandler(delegate {
				// The listener is removed on destroy so the variable does not keep calling into a
				// dead popup.
				tutorialVar.removeValueListener(tutorialVarListenerId);
				cleanUp();
			});
			base.onCreated();
		}

		public override void initialize(int showTimeout, int hideTimeout, float showTweenDuration)
		{
			initBackInfo(myBackTexture);
			base.initialize(showTimeout, hideTimeout, showTweenDuration);
		}
	}
}
