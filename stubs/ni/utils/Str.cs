// Stand-in for the ni framework's interned string: one instance per text, so == and reference comparisons hold.
using System.Collections.Concurrent;

namespace ni.utils.str
{
	public sealed partial class Str
	{
		private static readonly ConcurrentDictionary<string, Str> myPool = new ConcurrentDictionary<string, Str>();

		public static readonly Str Empty = create("");

		private readonly string myString;

		private Str(string value)
		{
			myString = value;
		}

		public string String => myString;

		public static Str create(string value)
		{
			if (value == null)
			{
				return null;
			}
			return myPool.GetOrAdd(value, v => new Str(v));
		}

		public static bool isNullOrEmpty(Str value)
		{
			return value == null || value.myString.Length == 0;
		}

		public override string ToString()
		{
			return myString;
		}
	}
}
