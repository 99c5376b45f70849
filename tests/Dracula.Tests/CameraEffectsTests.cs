/*
 * Checks each listed camera effect. It must come with a shader whose name starts with VellaLio/,
 * and its underscore-prefixed parameters must survive a serialize, change and unSerialize round
 * trip unchanged. After one player-loop step the material must hold the changed values.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using CameraEffects;
using ni.camera.effects;
using ni.serialization;
using UnityEngine;
using Xunit;

namespace Dracula.Tests
{
	public class CameraEffectsTests
	{
		public static TheoryData<Type> Effects => new TheoryData<Type>
		{
			typeof(CloudsEffect), typeof(SinCosDistortionEffect), typeof(ComplexTintEffect), typeof(GhostShaderEffect),
			typeof(HsbaEffect), typeof(PixellatorEffect), typeof(RainEffect), typeof(SepiaEffect), typeof(TintEffect),
			typeof(TintTwoEffect), typeof(SunRaysEffect), typeof(GaussianBlurEffect)
		};

		[Theory]
		[MemberData(nameof(Effects))]
		public void ParametersLoadFromJsonRoundTripAndReachTheMaterial(Type type)
		{
			var effect = (BaseCameraEffect)new GameObject(type.Name).AddComponent(type);
			Assert.NotNull(effect.shader);
			Assert.StartsWith("VellaLio/", effect.shader.name);

			var original = new JsonSerializer();
			effect.serialize(original);
			// Edits go to a deep clone, so original keeps the old values that getFloat reads and
			// the list of keys stays fixed while changed is written.
			var changed = (JsonObject)original.Node.DeepClone();
			foreach (var key in original.Node.Select(p => p.Key).Where(k => k.StartsWith("_")).ToList())
			{
				var value = (JsonValue)original.Node[key];
				// String parameters are treated as colors and replaced with comma-separated RGBA
				// text. All others are read as floats and raised by 0.75, giving the reload new
				// values to carry.
				changed[key] = value.TryGetValue(out string _) ? "0.5,0.25,0.125,1" : (JsonNode)(original.getFloat(key) + 0.75f);
			}

			effect.unSerialize(new JsonSerializer(changed));
			var written = new JsonSerializer();
			effect.serialize(written);
			Assert.True(JsonNode.DeepEquals(changed, written.Node), written.ToString());

			// The material is checked only after a frame has run. The color text must arrive as
			// the matching Color, and floats must match to four decimals.
			PlayerLoop.step();
			foreach (var entry in changed.Where(p => p.Key.StartsWith("_")))
			{
				var value = (JsonValue)entry.Value;
				if (value.TryGetValue(out string _))
				{
					Assert.Equal(new Color(0.5f, 0.25f, 0.125f, 1f), effect.material.GetColor(entry.Key));
				} else
				{
					Assert.Equal(new JsonSerializer(changed).getFloat(entry.Key), effect.material.GetFloat(entry.Key), 4);
				}
			}
		}
	}
}
