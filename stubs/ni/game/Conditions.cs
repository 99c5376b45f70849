// Stand-in for the ni framework's condition delegate that ConditionBlock's conditions hold.
namespace ni.game.logic.features
{
	public delegate bool ConditionDelegate();
}
