/*
 * Tests the crafting UI, the building info popup, resource items and the level border. Each test
 * gets new job, object and variable managers, a new game instance, an unlocked and running clock,
 * an empty resource-item pool and one potion recipe. It then drives windows by firing events,
 * clicking, hovering and running frames, and checks what is shown, which events come out and
 * whether the clock is locked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using dracula;
using dracula.logic.actions;
using dracula.ui;
using Gameplay;
using ni.camera;
using ni.collections;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.craft;
using ni.serialization;
using ni.timing;
using ni.ui;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;
using Xunit;

namespace Dracula.Tests
{
	/// <summary>Crafting, the building info popup with its resource items and the level border, driven through events and clicks as the level drives them.</summary>
	public class CraftTests : WindowsTestBase
	{
		private static readonly Str str_potionfly = Str.create("potionfly");

		/// <summary>
		/// xUnit builds a new instance for every test, so this setup runs before each one and the
		/// fields it sets start over.
		/// </summary>
		public CraftTests()
		{
			GameContext.gameplayJobManager = new JobManager(true);
			GameContext.objectsManager = new ObjectsRegistry();
			GameContext.gameVariableRegistry = new VariablesManager();
			GameContext.setCurrent(new GameInstance(new DraculaGameDataModel()));
			Clock.setLocked(false);
			Clock.setPaused(false);
			// the pool outlives the windows that each test destroys
			typeof(ResourceItem).GetField("myResourceItemsPool", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new LookupTable<Str, Stack<ResourceItem>>());
			// The single recipe is of type potions, opens from level 2, costs 100 gold and 50
			// wood, and makes potionfly. The tests below rely on its name, type and minimum level.
			GameContext.objectsManager.loadCraftRecipes(JsonSerializer.parse(
				"{\"r\":[{\"name\":\"recipe_potionfly\",\"type\":\"potions\",\"minLevel\":2,\"cost\":[{\"name\":\"gold\",\"value\":100},{\"name\":\"wood\",\"value\":50}],\"product\":[{\"name\":\"potionfly\"}]}]}").getArray("r"));
		}

		private static DraculaLevelObject loadLevel(int levelNum)
		{
			var level = BaseObject.createObject<DraculaLevelObject>();
			level.unSerialize(JsonSerializer.parse("{\"levelNum\":" + levelNum + "}"));
			// Unlike LogicTests.level, this fires LevelLoadedEvent, so listeners such as the craft
			// panel react to the new level number.
			GameContext.eventsManager.fireEvent(new LevelLoadedEvent(level));
			return level;
		}

		private static LevelCraftPanel createPanel()
		{
			var panel = GameContext.windowManager.createAsControl<LevelCraftPanel>("LevelCraftPanel");
			panel.loadFromFile(Str.create("Data/Windows/LevelCraftPanel"));
			panel.isHoverableIcons = true;
			panel.initialize();
			return panel;
		}

		private static float brightness(NIButtonBaseMesh button)
		{
			// The third HSBA component is brightness, which blinking changes; 0 means not lit in
			// these tests.
			return button.myMeshAnimator.rendererHolder.getHSBA().z;
		}

		[Fact]
		public void OpenedRecipeShowsItsCraftButtonWhoseClickAsksForThePopupOfItsType()
		{
			var panel = createPanel();
			var potions = panel.getChildByName<CraftButton>("CraftButton0");
			var tools = panel.getChildByName<CraftButton>("CraftButton1");
			// Button 0 is the potions button and button 1 is another type. At level 3 neither
			// shows before a recipe of its type is opened.
			Assert.Equal("potions", potions.getCraftRecipeType().String);
			loadLevel(3);
			Assert.False(potions.isActive());
			Assert.False(tools.isActive());

			GameContext.objectsManager.getCraftRecipeByName(Str.create("recipe_potionfly")).setIsOpenByUser(true);
			GameContext.eventsManager.fireEvent(new CraftRecipeOpenEvent("recipe_potionfly"));
			Assert.True(potions.isActive());
			Assert.False(tools.isActive());

			ShowCraftPopupEvent shown = null;
			GameContext.eventsManager.registerListener<ShowCraftPopupEvent>(evt => shown = evt);
			potions.click();
			Assert.Equal("potions", shown.craftRecipeType.String);

			// Level 1 is below the recipe's minLevel 2, so the button hides. At level 2 it shows
			// again, so the bound is inclusive.
			loadLevel(1);
			Assert.False(potions.isActive());
			loadLevel(2);
			Assert.True(potions.isActive());
		}

		private static void blinksUntilStopped(NIButtonBaseMesh button, System.Action start, System.Action stop)
		{
			// Half a second after start the button must be lit above 0.2, and half a second after
			// stop it must be fully dark at 0.
			start();
			frames(0.5f);
			Assert.True(brightness(button) > 0.2f);
			stop();
			frames(0.5f);
			Assert.Equal(0f, brightness(button));
		}

		[Fact]
		public void CraftButtonBlinksUntilStoppedOrItsTimeIsOver()
		{
			var button = createPanel().getChildByName<CraftButton>("CraftButton0");
			blinksUntilStopped(button, button.startBlinking, button.stopBlinking);
			button.startBlinking();
			// Without stop, blinking must end by itself once TimeToBlinkCraftButton divided by
			// 1000, plus 0.1, has run, and it must not light up again later.
			frames(GameConfig.TimeToBlinkCraftButton / 1000f + 0.1f);
			Assert.Equal(0f, brightness(button));
			frames(0.5f);
			Assert.Equal(0f, brightness(button));
		}

		[Fact]
		public void CompleteCraftButtonBlinksOnlyWhenIdle()
		{
			var button = BaseObject.createObject<CompleteCraftButton>();
			// Blinking started while hovered leaves the button dark. After hoverLeave it blinks
			// and stops as usual.
			button.hoverEnter();
			button.startBlinking();
			frames(0.5f);
			Assert.Equal(0f, brightness(button));
			button.hoverLeave();
			blinksUntilStopped(button, button.startBlinking, button.stopBlinking);
		}

		private static CraftCompleteWindow openCraftCompleteWindow()
		{
			var window = GameContext.windowManager.openWindow<CraftCompleteWindow>(Str.create("Data/Windows/CraftCompleteWindow"), WindowType.Popup);
			// The window is hidden at once, so only the craft-check event can make it show.
			window.hideNow();
			return window;
		}

		private static CheckCraftActionEvent craftChecked()
		{
			// Cost and product match the loaded recipe: 100 gold, 50 wood and one potionfly.
			var cost = new List<Pair<Str, int>> { new Pair<Str, int>(Str.create("gold"), 100), new Pair<Str, int>(Str.create("wood"), 50) };
			return new CheckCraftActionEvent(cost, new List<Pair<Str, int>> { new Pair<Str, int>(str_potionfly, 1) });
		}

		private static string mesh(BaseObject parent, string childName)
		{
			// Gives null when the child has no resource name, which marks an empty icon slot.
			return parent.getChildByName<MeshAnimatorObject>(childName).getResName()?.String;
		}

		[Fact]
		public void CompletedCraftCheckShowsCraftCompleteWindowUntilOk()
		{
			var window = openCraftCompleteWindow();
			// A completed check opens the window and locks the clock. The two cost icons fill
			// Icon0 and Icon1, Icon2 stays empty, and the product goes to Icon3 with its title and
			// description.
			GameContext.eventsManager.fireEvent(craftChecked());
			Assert.True(window.isActive());
			Assert.True(Clock.isLocked());
			Assert.Equal("sourcesico0", mesh(window, "Icon0"));
			Assert.Equal("sourcesico2", mesh(window, "Icon1"));
			Assert.Null(mesh(window, "Icon2"));
			Assert.Equal("sourcesico10", mesh(window, "Icon3"));
			Assert.Equal("Flying potion brewed!", text(window, "TitleText"));
			Assert.Equal("Workers who drink it fly to their work.", text(window, "DescriptionText"));

			window.getChildByName<NIButtonMesh>("OkButton").click();
			Assert.False(window.isActive());
			Assert.False(Clock.isLocked());

			// While the clock is already locked, a craft check must not open the window; the lock
			// is then lifted again.
			Clock.setLocked(true);
			GameContext.eventsManager.fireEvent(craftChecked());
			Assert.False(window.isActive());
			Clock.setLocked(false);
		}

		[Fact]
		public void CraftCompleteWindowClosesWhenTheLevelIsCompleted()
		{
			var window = openCraftCompleteWindow();
			GameContext.eventsManager.fireEvent(craftChecked());
			// levelCompleted does not close the window at once. Within 0.1 of frames it must be
			// gone and the clock unlocked.
			GameContext.eventsManager.fireEvent(new ActionEvent("levelCompleted"));
			Assert.True(window.isActive());
			frames(0.1f);
			Assert.False(window.isActive());
			Assert.False(Clock.isLocked());
		}

		[Fact]
		public void SpecialResourcesShowInTheCraftPanelWithValueProgressAndInfo()
		{
			var panel = createPanel();
			// The variable is in the special.resource group, the group this test expects the panel
			// to show. Level 3 is loaded after the variable exists.
			var potionfly = GameContext.gameVariableRegistry.defineVariable(str_potionfly, 0, Str.create("special.resource"));
			loadLevel(3);
			var actions = new List<string>();
			GameContext.eventsManager.registerListener<ActionEvent>(evt => actions.Add(evt.ACTION));

			// Setting 2 must show x2 with the product icon. After a frame the panel must announce
			// the component with an ActionEvent naming the variable.
			potionfly.setValue(2);
			Assert.Equal("x2", text(panel, "SpecialResourceCount"));
			var icon = panel.getChildByName<MeshAnimatorObject>("SpecialResourceIcon");
			Assert.Equal("sourcesico10", icon.getResName().String);
			frames(0.1f);
			Assert.Contains("shown_specialResourceComponent:potionfly", actions);

			var progress = panel.getChildByName<NIProgressbarMesh>("ProgressBar");
			Assert.False(progress.isActive());
			// The progress bar stays hidden until it is made visible by variable name, and then it
			// holds the value as set.
			panel.setSpecialResourceComponentProgressBarVisible(str_potionfly, true);
			panel.setSpecialResourceComponentProgressBarValue(str_potionfly, 0.25f);
			Assert.True(progress.isActive());
			Assert.Equal(0.25f, progress.getValue());

			// Hovering for half a second opens an info popup naming the resource and brightens the
			// icon to 0.3. Clicking fires an event carrying the variable name.
			icon.hoverEnter();
			frames(0.5f);
			Assert.Contains(Object.FindObjectsOfType<MapInfoPopup>(), info => info.isActive() && info.getChildByName<TextObjectTMP>("Text").getText() == "Flying potion");
			Assert.Equal(0.3f, icon.myMeshAnimator.rendererHolder.getHSBA().z);
			SpecialResourceIconClickEvent clicked = null;
			GameContext.eventsManager.registerListener<SpecialResourceIconClickEvent>(evt => clicked = evt);
			icon.click();
			Assert.Equal(str_potionfly, clicked.varName);

			// At 0 the count text is removed, and at 1 it returns. After the level unloads, the
			// panel no longer reacts to the variable.
			potionfly.setValue(0);
			Assert.Null(panel.getChildByName<TextObjectTMP>("SpecialResourceCount"));
			potionfly.setValue(1);
			Assert.Equal("x1", text(panel, "SpecialResourceCount"));
			GameContext.eventsManager.fireEvent(new LevelUnLoadedEvent());
			Assert.Null(panel.getChildByName<TextObjectTMP>("SpecialResourceCount"));
			potionfly.setValue(3);
			Assert.Null(panel.getChildByName<TextObjectTMP>("SpecialResourceCount"));
		}

		private static void describe(string name, string icon)
		{
			var descriptor = new GameObjectDescriptor();
			// Registers a descriptor that gives a building name its icon, which the popup shows
			// for that level.
			descriptor.loadFromJson(JsonSerializer.parse("{\"name\":\"" + name + "\",\"icon\":\"" + icon + "\"}"));
			GameContext.objectsManager.registerDescriptor(descriptor);
		}

		private static void variable(string name, int value)
		{
			// The variable is defined rather than set, so its value is also its default.
			GameContext.gameVariableRegistry.defineVariable(Str.create(name), value);
		}

		private static BuildingInfoPopup openBuildingInfoPopup()
		{
			return GameContext.windowManager.openWindow<BuildingInfoPopup>(Str.create("Data/Windows/BuildingInfoPopup"), WindowType.Popup);
		}

		/// <summary>The values of the popup's resource items in the column of that back, top to bottom.</summary>
		private static string[] column(BuildingInfoPopup popup, int index)
		{
			// Items belong to a column when their x matches that back's x within 0.001. They are
			// sorted by descending y, top first, and rendered as icon name, a space, then the
			// value text.
			float x = popup.getChildByName<MeshAnimatorObject>("Back" + index).transform.localPosition.x;
			return popup.getChildren().OfType<ResourceItem>().Where(item => item.isActive() && System.Math.Abs(item.transform.localPosition.x - x) < 0.001f)
				.OrderByDescending(item => item.transform.localPosition.y).Select(item => item.getIconName() + " " + text(item, "ValueText")).ToArray();
		}

		[Fact]
		public void BuildingInfoPopupShowsAHouseUpgradesColumnByColumn()
		{
			describe("house_1", "houseicon1");
			describe("house_2", "houseicon2");
			variable("favor_house_1_delta", 2);
			variable("favor_house_2_delta", 3);
			variable("people_house_2_delta", 4);
			variable("item_gold_house_1", -20);
			variable("itemProductionTime_house", 30000);
			var popup = openBuildingInfoPopup();
			popup.initialize("house", null);

			Assert.Equal("House", text(popup, "HeaderText"));
			// Favor deltas add up across levels: column 1 shows 2 + 3 = 5 favor with its 4 people.
			// Column 0 shows level 1's favor 2, gold -20, and the production time 30000 shown as
			// 30 s.
			Assert.Equal(new[] { "sourcesicolarge9 2", "sourcesicolarge0 -20", "sourcesico4 30 s" }, column(popup, 0));
			Assert.Equal(new[] { "sourcesicolarge9 5", "sourcesicolarge8 4" }, column(popup, 1));
			// Icon1 takes house_2's icon and its stars. With only house_1 and house_2 described,
			// Icon2 is expected to be hidden, and houses show no workers icon.
			Assert.Equal("houseicon2", mesh(popup, "Icon1"));
			Assert.True(popup.getChildByName<MeshAnimatorObject>("IconStars1").isActive());
			Assert.False(popup.getChildByName<MeshAnimatorObject>("Icon2").isActive());
			Assert.False(popup.getChildByName<MeshAnimatorObject>("IconWorkers1").isActive());

			// OK must also unlock a clock locked while the popup is open, and free every resource
			// item.
			Clock.setLocked(true);
			popup.getChildByName<NIButtonMesh>("OkButton").click();
			Assert.False(popup.isActive());
			Assert.False(Clock.isLocked());
			Assert.DoesNotContain(popup.getChildren().OfType<ResourceItem>(), item => item.isActive());
		}

		[Fact]
		public void BuildingInfoPopupShowsAWorkshopsIncomeByLevel()
		{
			describe("sawmill_1", "sawmillicon");
			variable("item_gold_sawmill_0", -50);
			variable("item_food_sawmill_1", 5);
			variable("item_stone_sawmill_2", 8);
			variable("itemProductionTime_sawmill", 10000);
			var popup = openBuildingInfoPopup();
			// A given title replaces the default header.
			popup.initialize("sawmill", "Old sawmill");

			Assert.Equal("Old sawmill", text(popup, "HeaderText"));
			// Sawmill variables start at level 0. Level 0 shows only its gold cost -50, while
			// levels 1 and 2 show positive income with a + sign and the production time 10000 as
			// 10 s.
			Assert.Equal(new[] { "sourcesicolarge0 -50" }, column(popup, 0));
			Assert.Equal(new[] { "sourcesicolarge1 +5", "sourcesico4 10 s" }, column(popup, 1));
			Assert.Equal(new[] { "sourcesicolarge3 +8", "sourcesico4 10 s" }, column(popup, 2));
			Assert.Equal("sawmillicon", mesh(popup, "Icon2"));
			Assert.True(popup.getChildByName<MeshAnimatorObject>("IconWorkers1").isActive());
			Assert.False(popup.getChildByName<MeshAnimatorObject>("IconStars0").isActive());

			// Opening the pause window must close the popup.
			GameContext.eventsManager.fireEvent(new PauseWindowEvent(true));
			Assert.False(popup.isActive());
		}

		[Fact]
		public void ResourceItemsComeFromAPoolAndShowValueProgressCrossAndBalloon()
		{
			var item = ResourceItem.getOrCreate(Str.create("sourcesico0"), Str.create("gold"));
			// Two more characters must widen the item by exactly two CHAR_WIDTH.
			item.setValue("12");
			float width = item.getWidth();
			item.setValue("1234");
			Assert.Equal(width + 2 * TextObjectTMP.CHAR_WIDTH, item.getWidth(), 3);

			float progress = 0.5f;
			// The function is read again on later frames. Progress 0.5 gives frame 4 and 1 gives
			// frame 8, so the frame is the progress times eight.
			item.initializeProgressCircle(() => progress);
			frames(0.1f);
			Assert.True(item.isProgressCircleActive());
			Assert.Equal(4, item.getChildByName<MeshAnimatorObject>("ProgressCircle").getFrame());
			progress = 1f;
			frames(0.1f);
			Assert.Equal(8, item.getChildByName<MeshAnimatorObject>("ProgressCircle").getFrame());

			var cross = item.getChildByName<MeshAnimatorObject>("Crosshair");
			// The cross must show and grow beyond scale 1.05 within a quarter second.
			item.showCross(true);
			frames(0.25f);
			Assert.True(cross.isActive());
			Assert.True(cross.transform.localScale.x > 1.05f);
			item.setBlueBalloonText("Need more");
			item.showBlueBalloon(true);
			Assert.True(item.getChildByName<Multiline>("BlueBalloon").isActive());
			// The balloon width is 0.3 plus one CHAR_WIDTH for each of the 9 characters of Need
			// more.
			Assert.Equal(0.3f + 9 * TextObjectTMP.CHAR_WIDTH, item.getChildByName<Multiline>("BlueBalloon").getWindowWidth(), 3);

			// free hides the item and its parts. getOrCreate with the same icon then hands back
			// that instance with the new variable name. While that item is in use, a further
			// request must give another instance.
			item.free();
			Assert.False(item.isActive() || cross.isActive() || item.isProgressCircleActive());
			var reused = ResourceItem.getOrCreate(Str.create("sourcesico0"), Str.create("coins"));
			Assert.Same(item, reused);
			Assert.Equal("coins", reused.getVarName().String);
			Assert.NotSame(item, ResourceItem.getOrCreate(Str.create("sourcesico0"), Str.create("gold")));
		}

		[Fact]
		public void LevelBorderFitsTheCameraEdges()
		{
			var border = GameContext.windowManager.openWindow<LevelBorder>(Str.create("Data/Windows/LevelBorder"), WindowType.System);
			border.fitToWidth();
			// After fitToWidth the border sprites sit 0.4 inside the camera's left and right
			// edges.
			Assert.Equal(CameraUtils.getMinX() + 0.4f, border.getChildByName<MeshAnimatorObject>("BorderLeft").transform.localPosition.x, 3);
			Assert.Equal(CameraUtils.getMaxX() - 0.4f, border.getChildByName<MeshAnimatorObject>("BorderRight").transform.localPosition.x, 3);
		}

		[Fact]
		public void LevelObjectPreparedForTheEditorIsEmpty()
		{
			var level = loadLevel(7);
			// Preparing for the editor resets the level number from 7 to 0 but keeps this object
			// as the current level object.
			level.prepareForEditor(10, 10);
			Assert.Equal(0, level.getLevelNum());
			Assert.Same(level, LevelObject.getLevelObject());
		}
	}
}
