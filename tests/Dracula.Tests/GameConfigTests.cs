/*
 * Checks the game config against the appConfig.json copied next to the test binaries. Each string
 * key must answer the same Str instance, each number must be answered by GetInt or GetFloat, and
 * unknown keys must answer their type's default.
 */
using System.IO;
using System.Text.Json;
using Gameplay;
using ni.utils.str;
using Xunit;

namespace Dracula.Tests
{
	public class GameConfigTests
	{
		[Fact]
		public void EveryKeyOfAppConfigIsLoadedAndAnswered()
		{
			var path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Config", "appConfig.json");
			using var doc = JsonDocument.Parse(File.ReadAllText(path));
			foreach (var property in doc.RootElement.EnumerateObject())
			{
				var value = property.Value;
				if (value.ValueKind == JsonValueKind.String)
				{
					Assert.Same(Str.create(value.GetString()), GameConfig.GetString(property.Name));
				} else if (value.TryGetInt32(out var i) && GameConfig.GetInt(property.Name) == i)
				{
					continue;
				} else
				{
					Assert.Equal((float)value.GetDouble(), GameConfig.GetFloat(property.Name), 4);
				}
			}
			Assert.Equal(GameConfig.GetInt("boostersCount"), GameConfig.BoostersCount);
			Assert.Equal(GameConfig.GetFloat("WorkerSpeed"), GameConfig.WorkerSpeed);
		}

		[Fact]
		public void UnknownKeysAnswerTheTypeDefault()
		{
			Assert.Equal(0, GameConfig.GetInt("noSuchKey"));
			Assert.False(GameConfig.GetBool("noSuchKey"));
			Assert.Null(GameConfig.GetString("noSuchKey"));
		}
	}
}
