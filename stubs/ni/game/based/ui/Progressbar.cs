// Stand-in for the ni framework's progress bar: a value kept between a minimum and a maximum; the bar's fill is the value's share of the range.
namespace ni.game.based.ui
{
	public partial class NIProgressbarMesh : MeshAnimatorObject
	{
		private float myMinValue;
		private float myMaxValue = 1f;
		private float myValue;

		public void setMinValue(float value)
		{
			myMinValue = value;
		}

		public void setMaxValue(float value)
		{
			myMaxValue = value;
		}

		public float getMaxValue()
		{
			return myMaxValue;
		}

		public float getValue()
		{
			return myValue;
		}

		/// <summary>Sets the value, kept inside the range (animated or not: the bar has no art to animate).</summary>
		public void setValue(float value, bool isAnimated = false)
		{
			myValue = UnityEngine.Mathf.Clamp(value, myMinValue, myMaxValue);
		}
	}
}
