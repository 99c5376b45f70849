// Stand-in for the ni framework's trigger action: completes a named trigger (with its parameter) for whoever listens.
using Gameplay;
using ni.entities;
using ni.game.logic.features;
using ni.serialization;
using ni.timing;

namespace ni.game.logic.actions
{
	/// <summary>"fireTrigger": {"trigger", "parameter" (a number or a text)}; fires the TriggerCompletedEvent when its conditions hold.</summary>
	public partial class FireTriggerAction : ActionBase
	{
		private string myTrigger;
		private object myParameter;

		public override ActionBase createInstance()
		{
			return new FireTriggerAction();
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			myTrigger = json.getString("trigger");
			var parameter = json.Node["parameter"];
			myParameter = parameter == null ? null : parameter.GetValueKind() == System.Text.Json.JsonValueKind.Number ? (object)(int)parameter : (string)parameter;
		}

		public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
		{
			if (checkAllConditions(entity))
			{
				GameContext.eventsManager.fireEvent(new TriggerCompletedEvent(myTrigger, myParameter));
			}
			complete();
		}
	}
}
