/*
 * Static helpers for game logic. They read the first variable a feature changes, compute star
 * ratings from level time, derive an upgrade level from a role name, and read or write flags and
 * counters kept in game variables or the user profile. Profile keys are built on
 * GameContext.getLevelsKeyPrefix(), so values are read and written under the current levels
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay;
using ni.entities;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace dracula.logic
{
	public static class DraculaLogicHelper
	{
		///feature - имя фича компоненты, которая содержит нужное действие
		///varName - если нужно найти конкретное действие среди нескольких действий ChangeVariableAction, то указываем его имя
		public static CalcVarBase getFirstChangedVariable(GameObjectDescriptor gameObjectDescriptor, Str feature, Str varName = null)
		{
			FeatureBase featureBase = gameObjectDescriptor.getFeature(feature);
			// Returns null when the descriptor has no feature by that name; otherwise it searches
			// that feature's change-variable actions with the overload below.
			return featureBase != null ? getFirstChangedVariable(featureBase.getActionsByType(SystemStrings.str_changeVariables), varName) : null;
		}

		/// <summary>
		/// Uses strict comparisons against the 3-, 2- and then 1-star thresholds. Example: with
		/// thresholds of 60, 90 and 120, a time of 59 earns 3 stars, 75 earns 2, 119 earns 1 and
		/// 120 earns 0.
		/// </summary>
		public static int getLevelStarsAmount(int levelTime, LevelObject levelObject)
		{
			int result = 0;
			if (levelTime < levelObject.getLevel3StarsTime())
			{
				result = 3;
			}
			else if (levelTime < levelObject.getLevel2StarsTime())
			{
				result = 2;
			}
			else if (levelTime < levelObject.getLevel1StarsTime())
			{
				result = 1;
			}
			return result;
		}

		///actions - какие-либо действия фичи (обычно действия в фиче события зарегистрированы в переменной ChangeVariablesAction)
		///varName - если нужно найти конкретное действие среди нескольких действий ChangeVariableAction, то указываем его имя
		public static CalcVarBase getFirstChangedVariable(List<ActionBase> actions, Str varName = null)
		{
			if (actions != null)
			{
				for (int i = 0; i < actions.Count; i++)
				{
					// Only change-variable actions are searched, and the first matching variable
					// in list order wins; with varName null, that is the first variable of the
					// first such action.
					if (actions[i].getType() == SystemStrings.str_changeVariables)
					{
						List<CalcVarBase> variables = (actions[i] as ChangeVariablesAction).getVariables();
						for (int j = 0; j < variables.Count; j++)
						{
							CalcVarBase calcVarBase = variables[j];
							if (varName == null || calcVarBase.getName() == varName)
							{
								return calcVarBase;
							}
						}
					}
				}
			}
			return null;
		}



		/// <summary>
		/// Reads the first variable changed by the worker's returned-to-base feature as the goods
		/// count, converted with TypeConvert.asInt; any missing link yields 0.
		/// </summary>
		public static int getPurchasedGoodsQuantity(ActorWorkFeature actorWorkFeature)
		{
			if (actorWorkFeature != null)
			{
				FeatureBase featureBase = actorWorkFeature.getReturnedToBaseFeature();
				if (featureBase != null)
				{
					CalcVarBase calcVarBase = getFirstChangedVariable(featureBase.getActionsByType(SystemStrings.str_changeVariables));
					if (calcVarBase != null)
					{
						return TypeConvert.asInt(calcVarBase.getValue());
					}
				}
			}
			return 0;
		}

		public static int getWorkersAmountInBuilding(Entity entity)
		{
			// Unboxes the blackboard value with a direct cast, so a missing or non-int value
			// throws instead of returning 0.
			return (int)EntityUtils.getObjectFromBlackboard(entity, DraculaStrings.str_arrivedActorsCount);
		}

		public static int getUpgradeLevel(Entity entity)
		{
			GameObjectDescriptor gameObjectDescriptor = EntityUtils.getGameObjectDescriptor(entity);
			// Only descriptors whose role type is building get a level; everything else counts as
			// level 0.
			if (gameObjectDescriptor != null && gameObjectDescriptor.getRoleType() == DraculaStrings.str_building)
			{
				return getUpgradeLevel(gameObjectDescriptor.getRole());
			}
			return 0;
		}

		///role - роль объекта (НЕ entity) Город_1
		public static int getUpgradeLevel(Str role)
		{
			// Checks _1, then _2, then _3, each as a suffix or between underscores, and the first
			// match wins: "Town_1_2" is level 1, "Town_2" is level 2 and "Town_12" is 0.
			if (role.String.EndsWith("_1") || role.String.Contains("_1_"))
			{
				return 1;
			}
			if (role.String.EndsWith("_2") || role.String.Contains("_2_"))
			{
				return 2;
			}
			if (role.String.EndsWith("_3") || role.String.Contains("_3_"))
			{
				return 3;
			}
			return 0;
		}

		//itemNum != faceTypeID
		public static bool isShopItemPurchased(int itemNum)
		{
			// A purchase counts once the key exists in the profile, whatever value it holds.
			return GameContext.userProfiles.hasKey(GameContext.getLevelsKeyPrefix() + "_SHOP_ITEM_PURCHASED_" + itemNum);
		}

		public static Str getRandomIdleSequence(Entity entity)
		{
			if (EntityUtils.getRole(entity) == SystemStrings.str_worker)
			{
				// Picks from myWorkerIdleSequences using NIMathUtils.randomNormal(0, 2); roles
				// other than worker get null.
				return myWorkerIdleSequences[NIMathUtils.randomNormal(0, 2)];
			}
			return null;
		}

		public static int getEvidenceVariableValue(int evidenceIndex)
		{
			// Values live in game variables named "evidence" plus the index; for example, index 3
			// reads "evidence3".
			return GameContext.gameVariableRegistry.getVariableValueAsInt(Str.create("evidence" + evidenceIndex));
		}

		public static bool isEvidenceFound(string evidenceIndexString)
		{
			// Takes the index as a string, so the key matches the int-based helpers only when the
			// text is the plain number.
			return GameContext.userProfiles.getBool(GameContext.getLevelsKeyPrefix() + "_EVIDENCE_FOUND_" + evidenceIndexString);
		}

		public static int getCriminalTagVariableValue(int criminalTagIndex)
		{
			return GameContext.gameVariableRegistry.getVariableValueAsInt(Str.create("criminalTag" + criminalTagIndex));
		}

		public static bool isCriminalTagFound(int criminalTagIndex)
		{
			return GameContext.userProfiles.getBool(GameContext.getLevelsKeyPrefix() + "_CRIMINAL_TAG_FOUND_" + criminalTagIndex);
		}

		public static bool isCriminalTagWasShown(int criminalTagIndex)
		{
			return GameContext.userProfiles.getBool(GameContext.getLevelsKeyPrefix() + "_CRIMINAL_TAG_SHOWN_" + criminalTagIndex);
		}

		public static void setCriminalTagShown(int criminalTagIndex)
		{
			// Writes true under the same key that isCriminalTagWasShown reads.
			GameContext.userProfiles.setValue(GameContext.getLevelsKeyPrefix() + "_CRIMINAL_TAG_SHOWN_" + criminalTagIndex, true);
		}

		public static void setTotalCoinsText(ni.game.based.text.TextObjectTMP textObject)
		{
			if (textObject != null)
			{
				// Shows the profile's shop points formatted with StringUtils.formatInt; a null
				// text object is skipped.
				int shopPoints = GameContext.userProfiles.getValue(GameContext.getLevelsKeyPrefix() + "_SHOP_POINTS");
				textObject.setTextAsIs(StringUtils.formatInt(shopPoints));
			}
		}

		/// <summary>
		/// Idle sequences for workers, indexed by getRandomIdleSequence.
		/// </summary>
		private static Str[] myWorkerIdleSequences = new Str[]{
			SystemStrings.str_idle0,
			SystemStrings.str_idle1,
			Str.create("work5")
		};
	}
}
