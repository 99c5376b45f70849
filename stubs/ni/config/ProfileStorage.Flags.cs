// Stand-in for the ni framework's settings flag read: a profile value as a flag, false where absent.
namespace ni.config
{
	public partial class ProfileStorage
	{
		public bool getBool(string key)
		{
			return getValue(key, false);
		}
	}
}
