// Stand-in for the ni framework's calc variables: a named value (int or float) with a default, a group, increments and value listeners with ids.
using System;
using System.Collections.Generic;
using ni.utils.str;

namespace ni.utils.calc
{
	/// <summary>
	/// In this stub a variable keeps an int unless a float with a fraction is set or it already
	/// holds a float. Strings are parsed into floats and doubles are narrowed. Every listener gets
	/// the old and new values as floats after each set, even when the value is unchanged. Reading
	/// an undeclared name through the manager declares it with 0.
	/// </summary>
	public delegate void ValueListener(CalcVarBase calcVar, float oldValue, float newValue);

	public partial class CalcVarBase
	{
		private readonly Str myName;
		private readonly Str myGroup;
		private object myDefaultValue;
		private object myValue;
		private readonly Dictionary<ulong, ValueListener> myListeners = new Dictionary<ulong, ValueListener>();
		private static ulong myNextListenerId = 1;

		public CalcVarBase(Str name, object defaultValue, Str group = null)
		{
			myName = name;
			myGroup = group;
			myDefaultValue = defaultValue ?? 0;
			myValue = myDefaultValue;
		}

		public Str getName()
		{
			return myName;
		}

		public Str getGroup()
		{
			return myGroup;
		}

		/// <summary>The value: an int, or a float once a fraction was set or added.</summary>
		public object getValue()
		{
			return myValue;
		}

		public float getFloatValue()
		{
			return Convert.ToSingle(myValue, System.Globalization.CultureInfo.InvariantCulture);
		}

		public void setValue(object value)
		{
			if (value is string text)
			{
				float parsed;
				math.NIMathUtils.TryParse(text, out parsed);
				value = parsed;
			}
			object newValue = value is float f && f == (int)f && !(myValue is float) ? (int)f : value;
			if (newValue is double d)
			{
				newValue = (float)d;
			}
			float oldValue = getFloatValue();
			myValue = newValue;
			float current = getFloatValue();
			foreach (var listener in new List<ValueListener>(myListeners.Values))
			{
				listener(this, oldValue, current);
			}
		}

		public void inc(int delta)
		{
			if (myValue is float f)
			{
				setValue(f + delta);
			} else
			{
				setValue(Convert.ToInt32(myValue) + delta);
			}
		}

		public void inc(float delta)
		{
			setValue(getFloatValue() + delta);
		}

		public void setDefaultValue()
		{
			setValue(myDefaultValue);
		}

		public ulong addValueListener(ValueListener listener)
		{
			ulong id = myNextListenerId++;
			myListeners[id] = listener;
			return id;
		}

		public void removeValueListener(ulong id)
		{
			myListeners.Remove(id);
		}
	}

	public partial class VariablesManager
	{
		private readonly Dictionary<Str, CalcVarBase> myVariables = new Dictionary<Str, CalcVarBase>();
		private readonly List<CalcVarBase> myOrder = new List<CalcVarBase>();

		/// <summary>Declares a variable, replacing an earlier one of that name.</summary>
		public CalcVarBase defineVariable(Str name, object defaultValue, Str group = null)
		{
			var variable = new CalcVarBase(name, defaultValue, group);
			CalcVarBase old;
			if (myVariables.TryGetValue(name, out old))
			{
				myOrder.Remove(old);
			}
			myVariables[name] = variable;
			myOrder.Add(variable);
			return variable;
		}

		/// <summary>The variable of that name; one that was never declared is made with the value 0.</summary>
		public CalcVarBase getVariable(Str name)
		{
			return tryGetVariable(name) ?? defineVariable(name, 0);
		}

		public CalcVarBase tryGetVariable(Str name)
		{
			CalcVarBase variable;
			return name != null && myVariables.TryGetValue(name, out variable) ? variable : null;
		}

		public List<CalcVarBase> getVariables(Str group)
		{
			return myOrder.FindAll(v => v.getGroup() == group);
		}

		public object getVariableValue(Str name)
		{
			return getVariable(name).getValue();
		}

		public int getVariableValueAsInt(Str name)
		{
			return (int)getVariable(name).getFloatValue();
		}

		public void setVariableValue(Str name, int value)
		{
			getVariable(name).setValue(value);
		}

		public void removeVariables(Predicate<CalcVarBase> match)
		{
			foreach (var variable in myOrder.FindAll(match))
			{
				myVariables.Remove(variable.getName());
				myOrder.Remove(variable);
			}
		}
	}
}
