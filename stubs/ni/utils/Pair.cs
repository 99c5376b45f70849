// Stand-in for the ni framework's pair of values.
namespace ni.utils
{
	public partial class Pair<A, B>
	{
		private readonly A myFirst;
		private readonly B mySecond;

		public Pair(A first, B second)
		{
			myFirst = first;
			mySecond = second;
		}

		public A getFirst()
		{
			return myFirst;
		}
	}
}
