/*
 * Sends a worker entity to a target and runs follow-up actions when it arrives. The target is
 * either the entity from the work center's queued request or one stored in the blackboard under
 * "blackboardEntity". On arrival, the worker's own actions run with the original callback, the
 * worker turns toward the target's dot, and the target's actions run with an empty callback. The
 * callback is held until arrival; it fires at once only when the conditions fail or no request is
 * queued.
 */
using ni.collections;
using ni.entities;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.str;

namespace dracula.logic.features
{
	public class SendWorkerAction : ActionBase
	{
		private ItemList<ActionBase> myActions = new ItemList<ActionBase>(8);
		/// <summary>
		/// Runs on the target, not the worker, and its completion is ignored.
		/// </summary>
		private ItemList<ActionBase> myActionsOnTarget = new ItemList<ActionBase>(8);
		private Str entityDot;
		private Str mySequence;
		private Str blackboardEntity;

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			blackboardEntity = json.getStr("blackboardEntity");
			entityDot = json.getStr("dot");
			mySequence = json.getStr("sequence");
			JsonSerializer.Array actionsAtPlace = json.getArray("actionsAtPlace");
			JsonSerializer.Array actionsAtPlaceOnTarget;
			if (actionsAtPlace != null)
			{
				for (int i = 0; i < actionsAtPlace.size(); i++)
				{
					JsonSerializer actionJson = actionsAtPlace.getItem(i);
					myActions.add(ActionFabric.loadFromJson(actionJson));
				}
			}
			actionsAtPlaceOnTarget = json.getArray("actionsAtPlaceOnTarget");
			if (actionsAtPlaceOnTarget != null)
			{
				for (int j = 0; j < actionsAtPlaceOnTarget.size(); j++)
				{
					JsonSerializer actionJson = actionsAtPlaceOnTarget.getItem(j);
					myActionsOnTarget.add(ActionFabric.loadFromJson(actionJson));
				}
			}
		}

		public override ActionBase createInstance()
		{
			return new SendWorkerAction();
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			base.process(feature, entity, complete);
			if (checkAllConditions(entity))
			{
				WorkCenterComponent workCenter = entity.getComponent<WorkCenterComponent>(WorkCenterComponent.typeId);
				EntityView component = entity.getComponent<EntityView>(EntityView.typeId);
				AddEntityToQueueEvent workRequest = workCenter.queueEvent;
				if (workRequest != null)
				{
					//если не указана сущуность, то отправляем вошедшее, иначе заранее записанную в блэкборду
					BlackboardComponent blackboardComponent = entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId);
					// The blackboard value is cast to Entity directly, so anything else stored
					// under that key makes the cast throw.
					Entity targetEntity = Str.isNullOrEmpty(blackboardEntity) == false ? (Entity)blackboardComponent.blackboard.getParameter(blackboardEntity) : workRequest.myEntity;

					UnitsManager.sendCharacterToFollowTarget(entity, targetEntity, entityDot);
					// Falls back to run0 when no "sequence" is configured.
					component.getAnimator().setSequence(Str.isNullOrEmpty(mySequence)? SystemStrings.str_run0 : mySequence);
					// Assigning the listener replaces any earlier arrival listener, so only the
					// most recent send runs its actions on arrival.
					entity.getComponent<FollowToDotComponent>(FollowToDotComponent.typeId).onEndListener = delegate
					{
						processAllActions(feature, myActions, entity, complete);
						EntityUtils.rotateEntityToPoint(entity, DotComponent.getDotWorldPosition(targetEntity));
						processAllActions(feature, myActionsOnTarget, targetEntity, delegate
						{
						});
						// Clears the stored target, so the next request falls back to the queued
						// entity unless a new target is written.
						blackboardComponent.blackboard.deleteParameter(blackboardEntity);
					};
				}
				else
				{
					complete();
				}
			}
			else
			{
				complete();
			}
		}
	}
}
