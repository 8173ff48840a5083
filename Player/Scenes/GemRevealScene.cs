/*
 * Builds the gem reveal scene in code, as one tree under the SceneData canvas. A GemRevealUI host
 * holds the reveal controls: raider and amount dropdowns, a gems-left label, and reveal, back and
 * get-gems buttons. A FuseScrollerController sibling holds the fuse list. The templates for each
 * revealed row, revealed gem and fuse row are built under the separate prefabs parent, so the UIs
 * can copy them later. The fuse controller is built before it is assigned to the reveal UI's
 * controller, and the private fields are filled last, by name, through Set.
 */
using System.Linq;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using static TelriVik.Player.SceneData;

namespace TelriVik.Player
{
    /// <summary>
    /// The GemReveal scene: revealing unrevealed gems with a chosen raider (the gems received shown in rows of five), and
    /// the fuse list (three gems of a kind and rarity fuse into the next rarity).
    /// </summary>
    public static class GemRevealScene
    {
        /// <summary>
        /// Option texts for the amount dropdown, in order. The dropdown reports the option's index,
        /// not this text.
        /// </summary>
        private static readonly string[] Amounts = { "1", "3", "5", "10" };

        public static void Build()
        {
            Transform canvas = Canvas();
            Transform prefabs = Prefabs(canvas);

            var ui = Child<GemRevealUI>(canvas, "GemReveal");
            Child<TextMeshProUGUI>(ui.transform, "Title").text = "Reveal gems";
            var revealRaiders = Child<TMP_Dropdown>(ui.transform, "RevealRaider");
            var amount = Child<TMP_Dropdown>(ui.transform, "Amount");
            amount.AddOptions(Amounts.Select(a => new TMP_Dropdown.OptionData(a)).ToList());
            // onValueChanged passes the chosen index, so picking "10" calls
            // OnGemRevealAmountUpdate with 3, not 10.
            amount.onValueChanged.AddListener(ui.OnGemRevealAmountUpdate);
            var gemsLeft = Child<TextMeshProUGUI>(ui.transform, "GemsLeft");
            var reveal = Child<Button>(ui.transform, "RevealButton");
            Child<TextMeshProUGUI>(reveal.transform, "Label").text = "Reveal";
            reveal.onClick.AddListener(ui.StartSale);
            GameObject revealed = Child(ui.transform, "Revealed");
            var exit = Child<Button>(ui.transform, "ExitButton");
            Child<TextMeshProUGUI>(exit.transform, "Label").text = "Back";
            exit.onClick.AddListener(ui.Exit);
            var shop = Child<Button>(ui.transform, "GetGemsButton");
            Child<TextMeshProUGUI>(shop.transform, "Label").text = "Get more gems";
            shop.onClick.AddListener(ui.OpenWebLink);

            // The gems received: a row holds five, each gem its name with the grade and its icon.
            GameObject row = Child(prefabs, "GemRow");
            // A template kept under prefabs, not shown itself; its name and icon children go into
            // the gem's private fields.
            var gem = Child<RevealedGemItemUI>(prefabs, "Gem");
            gem.Set("_gemNameText", Child<TextMeshProUGUI>(gem.transform, "Name")).Set("_gemImage", Child<Image>(gem.transform, "Icon"));

            // The fuse list: "<grade> Name (count)" per kind and rarity, with a fuse button where three can fuse.
            var fuse = Child<FuseScrollerController>(canvas, "Fuse");
            Child<TextMeshProUGUI>(fuse.transform, "Title").text = "Fuse gems";
            var fuseRaiders = Child<TMP_Dropdown>(fuse.transform, "FuseRaider");
            var onlyOpen = Child<Toggle>(fuse.transform, "OnlyOpenFuses");
            Child<TextMeshProUGUI>(onlyOpen.transform, "Label").text = "Only fusable";
            onlyOpen.onValueChanged.AddListener(_ => fuse.handleFilter());
            fuse.myScroller = Child<EnhancedScroller>(fuse.transform, "Scroller");
            fuse.cellViewPrefab = Child<FuseRow>(prefabs, "FuseRow");
            fuse.cellViewPrefab.opportunityName = Child<TextMeshProUGUI>(fuse.cellViewPrefab.transform, "Name");
            fuse.cellViewPrefab.button = Child<Button>(fuse.cellViewPrefab.transform, "FuseButton");
            Child<TextMeshProUGUI>(fuse.cellViewPrefab.button.transform, "Label").text = "Fuse";
            // A persistent listener is stored with the button's event, so every FuseRow copied
            // from this template calls its own ActionClicked. A runtime AddListener on the
            // template would not carry over to the copies.
            UnityEventTools.AddPersistentListener(fuse.cellViewPrefab.button.onClick, fuse.cellViewPrefab.ActionClicked);
            fuse.Set("onlyShowOpenFuses", onlyOpen);

            // Gives the reveal UI its link to the fuse list built just above.
            ui.controller = fuse;
            ui.Set("revealRaidersDropdown", revealRaiders)
                .Set("fuseRaidersDropdown", fuseRaiders)
                .Set("GemRevealAmountDropDown", amount)
                .Set("gemsLeft", gemsLeft)
                .Set("revealButton", reveal)
                .Set("_gemRevealRowPrefab", row)
                .Set("_gemRevealItemPrefab", gem.gameObject)
                .Set("_viewContent", revealed);
        }
    }
}
