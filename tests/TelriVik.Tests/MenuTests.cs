using System.Collections.Generic;
using TelriVik.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TelriVik.Player.SceneData;

namespace TelriVik.Tests
{
    public class MenuTests
    {
        [Fact]
        public void OpenMenu_builds_the_presets_tabs_and_a_tab_click_shows_its_canvas()
        {
            PlayerLoop.Reset();
            BasicMenuScalerManager menus = null;
            Canvas character = null, stats = null;
            GameObject parent = null;
            SceneManager.RegisterScene("MenuTest", () =>
            {
                Transform canvas = Canvas();
                Transform prefabs = Prefabs(canvas);
                GameObject tab = Child(prefabs, "Tab", typeof(InventoryItemHandler));
                Child<TextMeshProUGUI>(tab.transform, "Label");
                parent = Child(canvas, "RaiderMenu", typeof(PopupManager));
                character = Child<Canvas>(parent.transform, "CharacterCanvas");
                stats = Child<Canvas>(parent.transform, "StatsCanvas");
                parent.SetActive(false);
                menus = Child<BasicMenuScalerManager>(canvas, "Menus");
                menus.TabPrefab = tab;
                menus.presets.Add(new BasicMenuScalerManager.MenuPreset
                {
                    PresetName = "Raider",
                    MenuParent = parent,
                    Tabs = new List<string> { "Character", "Stats" },
                    AllCanvasInMenu = new List<Canvas> { character, stats },
                });
            });
            SceneManager.LoadScene("MenuTest");
            PlayerLoop.Tick();

            menus.OpenMenu("Raider");
            PlayerLoop.Tick();

            Assert.True(parent.activeSelf);
            Assert.True(menus.MenuBase.activeSelf);
            Assert.Equal(new[] { "Character_button", "Stats_button" }, new[] { menus.NavBar.GetChild(0).name, menus.NavBar.GetChild(1).name });
            Assert.Equal("Stats", menus.NavBar.GetChild(1).GetComponentInChildren<TMP_Text>().text);
            Assert.True(character.enabled);
            Assert.False(stats.enabled);

            menus.NavBar.GetChild(1).GetComponent<Button>().OnPointerClick(new PointerEventData(null));
            Assert.False(character.enabled);
            Assert.True(stats.enabled);

            menus.CloseInPanelButton.OnPointerClick(new PointerEventData(null));
            Assert.False(parent.activeSelf);
            Assert.False(menus.MenuBase.activeSelf);
        }
    }
}
