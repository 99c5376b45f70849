/*
 * Switches, shows or hides animated mesh parts on an entity's animator. Parts are chosen by
 * sequence name, either by exact match with "partName" or, when "searchFoolName" is false, by
 * substring. Each matching part gets an optional random frame rate, an optional new sequence and
 * an active flag. The conditions gate the change, but the callback runs either way.
 */
using System.Collections.Generic;
using ni.animation.mesh;
using ni.entities;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.math;
using ni.utils.str;

namespace dracula.logic.features
{
    public class ChangePartAction : ActionBase
    {
        private string myPartName;
        /// <summary>
        /// True selects exact-name matching. False selects substring matching, where an empty
        /// partName matches every part because any string contains the empty string.
        /// </summary>
        private bool searchFoolName = true;
        private bool isRandomFPS;
        private bool isShow;
        private Str mySequence;

        public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myPartName = json.getString("partName", "");
			mySequence = json.getStr("sequence");
			searchFoolName = json.getBool("searchFoolName", true);
			isRandomFPS = json.getBool("randomFPS");
            isShow = json.getBool("show", true);
        }

		public override ActionBase createInstance()
		{
			return new ChangePartAction();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
			if (checkAllConditions(entity))
			{
				List<SequencePart> parts = entity.getComponent<EntityView>(EntityView.typeId).getAnimator().getParts();
				if (searchFoolName)
				{
					for (int i = 0; i < parts.Count; i++)
					{
						if (parts[i].mySequenceName == Str.create(myPartName))
						{
							// Each matched part must be a MeshAnimator; the direct cast throws for
							// any other part type.
							MeshAnimator anim = (MeshAnimator)parts[i].mySequencePart;
							if (isRandomFPS)
							{
								// The frame rate comes from NIMathUtils.randomNormal(10, 20) and
								// is set for mySequence before that sequence is switched on below.
								anim.setSequenceFPS(mySequence, NIMathUtils.randomNormal(10, 20));
							}
							if (!Str.isNullOrEmpty(mySequence))
							{
								anim.setSequence(mySequence);
							}

							// Runs for every match, and since "show" defaults to true, matched
							// parts become visible unless the JSON says otherwise.
							anim.setActive(isShow);
						}
					}

				}
				else
				{
					for (int i = 0; i < parts.Count; i++)
					{
						if (parts[i].mySequenceName.String.Contains(myPartName))
						{
							MeshAnimator anim = (MeshAnimator)parts[i].mySequencePart;
							if (isRandomFPS)
							{
								anim.setSequenceFPS(mySequence, NIMathUtils.randomNormal(10, 20));
							}
							if (!Str.isNullOrEmpty(mySequence))
							{
								anim.setSequence(mySequence);
							}

							anim.setActive(isShow);
						}
					}
				}
			}
			complete();
		}
	}
}
