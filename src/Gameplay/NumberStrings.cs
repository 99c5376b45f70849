/*
 * Turns an int into display text. It prefers an entry for that number in one of two private tables
 * and otherwise uses int.ToString. The extended flag chooses which table is consulted.
 */
using System.Collections.Generic;


namespace Gameplay {
	public static class NumberStrings {

		/// <summary>
		/// Starts from index.ToString() and replaces it only when the chosen table has the key.
		/// ContainsKey runs first because TryGetValue writes null into output on a miss, which
		/// would throw away the fallback. Example: ToText(7) takes "7" from the default table,
		/// while ToText(250) keeps "250" from ToString.
		/// </summary>
		public static string ToText(int index, bool extended=false) {
			var output = index.ToString();
			if(extended && INDEXED_STARS_STRINGS_EXTENDED.ContainsKey(index)) {
				INDEXED_STARS_STRINGS_EXTENDED.TryGetValue(index, out output);

			}
			else {
				// This branch is also reached when extended is true but the extended table lacks
				// the key. The !extended test then skips the default table, so that case keeps the
				// ToString text.
				if(!extended && INDEXED_STARS_STRINGS.ContainsKey(index)) {
					INDEXED_STARS_STRINGS.TryGetValue(index, out output);
				}
			}
			return output;
		}
		
		
		/// <summary>
		/// Maps each number from 1 through 100 to its own digits.
		/// </summary>
		private static Dictionary<int, string> INDEXED_STARS_STRINGS  = new Dictionary<int, string>  {
			{1,"1"},
			{2,"2"},
			{3,"3"},
			{4,"4"},
			{5,"5"},
			{6,"6"},
			{7,"7"},
			{8,"8"},
			{9,"9"},
			{10,"10"},
			{11,"11"},
			{12,"12"},
			{13,"13"},
			{14,"14"},
			{15,"15"},
			{16,"16"},
			{17,"17"},
			{18,"18"},
			{19,"19"},
			{20,"20"},
			{21,"21"},
			{22,"22"},
			{23,"23"},
			{24,"24"},
			{25,"25"},
			{26,"26"},
			{27,"27"},
			{28,"28"},
			{29,"29"},
			{30,"30"},
			{31,"31"},
			{32,"32"},
			{33,"33"},
			{34,"34"},
			{35,"35"},
			{36,"36"},
			{37,"37"},
			{38,"38"},
			{39,"39"},
			{40,"40"},
			{41,"41"},
			{42,"42"},
			{43,"43"},
			{44,"44"},
			{45,"45"},
			{46,"46"},
			{47,"47"},
			{48,"48"},
			{49,"49"},
			{50,"50"},
			{51,"51"},
			{52,"52"},
			{53,"53"},
			{54,"54"},
			{55,"55"},
			{56,"56"},
			{57,"57"},
			{58,"58"},
			{59,"59"},
			{60,"60"},
			{61,"61"},
			{62,"62"},
			{63,"63"},
			{64,"64"},
			{65,"65"},
			{66,"66"},
			{67,"67"},
			{68,"68"},
			{69,"69"},
			{70,"70"},
			{71,"71"},
			{72,"72"},
			{73,"73"},
			{74,"74"},
			{75,"75"},
			{76,"76"},
			{77,"77"},
			{78,"78"},
			{79,"79"},
			{80,"80"},
			{81,"81"},
			{82,"82"},
			{83,"83"},
			{84,"84"},
			{85,"85"},
			{86,"86"},
			{87,"87"},
			{88,"88"},
			{89,"89"},
			{90,"90"},
			{91,"91"},
			{92,"92"},
			{93,"93"},
			{94,"94"},
			{95,"95"},
			{96,"96"},
			{97,"97"},
			{98,"98"},
			{99,"99"},
			{100,"100"}
		};
		
		/// <summary>
		/// Consulted only when ToText is called with extended set to true.
		/// </summary>
		private static Dictionary<int, string> INDEXED_STARS_STRINGS_EXTENDED = new Dictionary<int, string>();
	}
}
