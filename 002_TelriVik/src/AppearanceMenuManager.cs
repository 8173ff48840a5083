using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.GameConstants;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TelriVik.Data;


/// <summary>
/// Class with the logic to manage the Raider appearance in the UI and the manager.
/// </summary>
public class AppearanceMenuManager : MonoBehaviour
{
    #region Private variables
    [Header("UI")]
    [Tooltip("Input field where player can change the name of the Raider.")]
    public TMP_InputField RaiderNameInput;

    [Tooltip("List of he current faces buttons in UI.")]
    public List<Button> faceButtons = new List<Button>();

    [Tooltip("List of he current haircuts buttons in UI.")]
    public List<Button> hairButtons = new List<Button>();
    [Tooltip("In a hierarchy for face buttons.")]
    public List<Transform> faceParents = new List<Transform>();

    [Tooltip("In a hierarchy for hair buttons.")]
    public List<Transform> hairParents = new List<Transform>();

    [Tooltip("Button prefab as a plane to the most bordline in the sprites independent of the size of the texture.")]
    public GameObject appearanceButtonPrefab;

    [Tooltip("Width of the sprite to instantiate.")]
    private const int width = 24;

    [Tooltip("Height of the sprite to instantiate.")]
    private const int height = 32;

    [Tooltip("Sprite prefab for option selected.")]
    public Sprite selectedOption;

    [Tooltip("Sprite prefab for unselected option.")]
    public Sprite unselectedOption;

    [Tooltip("Sprite index in the texture for the face, this is the column (left to right).")]
    private const int faceIndex = 8;

    [SerializeField]
    private InventoryManager _mainMenuManager;

    public CharacterSpriteManager spriteLoader;
    #endregion

    /// <summary>
    /// Enable the method to update the UI with the new sprites
    /// </summary>
    public void OnEnable()
    {
        // A null name becomes an empty field; SetTextWithoutNotify keeps input listeners such as
        // ValidateName from firing.
        RaiderNameInput.SetTextWithoutNotify(_mainMenuManager.currentRaider.raiderData.name ?? "");
        string[] allFaces = CheckFacesByBody();
        string[] allHair = CheckHairsByBody();
        // Spawn the faces buttons.
        LoadButtons(allFaces, faceButtons, faceParents, AssetsConstants.Face);
        LoadButtons(allHair, hairButtons, hairParents, AssetsConstants.Hair);


        UpdateUI();
    }

    /// <summary>
    /// Method to update the Raider sprites in scene.
    /// </summary>
    public void UpdateUI()
    {
        _mainMenuManager.UpdateSprites();

        // Matches each button to the avatar by texture name, so exactly the button whose name
        // equals the current face or hair is highlighted.
        for (int i = 0; i < faceButtons.Count; i++)
        {
            if (faceButtons[i].GetComponentInChildren<ChangeAppearanceTexture>().textureName
                == _mainMenuManager.currentRaider.raiderData.avatar.face)
            {
                faceButtons[i].GetComponent<Image>().sprite = selectedOption;
            }
            else
            {
                faceButtons[i].GetComponent<Image>().sprite = unselectedOption;
            }
        }

        for (int i = 0; i < hairButtons.Count; i++)
        {
            if (hairButtons[i].GetComponentInChildren<ChangeAppearanceTexture>().textureName
                == _mainMenuManager.currentRaider.raiderData.avatar.hair)
            {
                hairButtons[i].GetComponent<Image>().sprite = selectedOption;
            }
            else
            {
                hairButtons[i].GetComponent<Image>().sprite = unselectedOption;
            }

        }

    }

    /// <summary>
    /// Method to load the option buttons under a parent for each part of the body that can be changed.
    /// </summary>
    /// <param name="bodyPart">Array of paths of the Raider texture for the multiple parts of the body that can be customized.</param>
    /// <param name="buttons">List of buttons to destroy the childrens.</param>
    /// <param name="parents">List of parents in the hierarchies.</param>
    /// <param name="assetConstant">Asset constant to search in the AssetsLoader</param>
    public void LoadButtons(string[] bodyPart, List<Button> buttons, List<Transform> parents, string assetConstant)
    {

        // Destroy all wearables buttons in UI before open a new.
        for (int i = buttons.Count - 1; i > -1; i--)
        {
            // Destroy takes effect at frame end, but the list is cleared right after, so only the
            // new buttons are tracked.
            Destroy(buttons[i].gameObject);
        }
        buttons.Clear();
        // Loop of the length of the number of wearables and assign the data.
        for (int i = 0; i < bodyPart.Length; i++)
        {
            // Set the item and the parent under it for each wearable.
            Button newButton = Instantiate(appearanceButtonPrefab, parents[i]).GetComponent<Button>();
            //Add a button to the list
            buttons.Add(newButton);
            //Set the texture and manager as well.
            newButton.GetComponent<ChangeAppearanceTexture>().textureName = bodyPart[i];
            newButton.GetComponent<ChangeAppearanceTexture>().appearanceMenuManager = this;
            // Check from where it's called to know where to set the texture the button: face or haircut that represents it.
            if (assetConstant == AssetsConstants.Face)
            {
                // The lambda captures newButton, a fresh local on each iteration, so each listener
                // targets its own button.
                newButton.onClick.AddListener(() =>
                {
                    newButton.GetComponent<ChangeAppearanceTexture>().SetFaceTexture();
                });
                if (bodyPart[i] == _mainMenuManager.currentRaider.raiderData.avatar.face)
                {
                    newButton.GetComponent<Image>().sprite = selectedOption;
                }
            }
            else if (assetConstant == AssetsConstants.Hair)
            {
                newButton.onClick.AddListener(() =>
                {
                    newButton.GetComponent<ChangeAppearanceTexture>().SetHairTexture();
                });
                if (bodyPart[i] == _mainMenuManager.currentRaider.raiderData.avatar.hair)
                {
                    newButton.GetComponent<Image>().sprite = selectedOption;
                }
            }

            // Load the Texture and when is done, convert to sprite to set into the button.
            ServiceLocator.Get<AssetsLoader>().GetAssetTexture(assetConstant + bodyPart[i] + ".png", (tex) =>
            {
                newButton.transform.GetChild(0).GetComponent<Image>().sprite = TextureToSprite(tex);
                newButton.GetComponent<ChangeAppearanceTexture>().texture = tex;
            });

        }
    }

    /// <summary>
    /// Change the face of the Raider when pressing one of the Face options.
    /// </summary>
    /// <param name="changeTexture">Button with the texture</param>
    public void ChangeFaceApearance(ChangeAppearanceTexture changeTexture)
    {
        // Check if it's the same face sprite to don't update ui for nothing.
        if (_mainMenuManager.currentRaider.raiderData.avatar.face != changeTexture.textureName)
        {
            // Set the texture name and the tetxuture.
            _mainMenuManager.currentRaider.raiderData.avatar.face = changeTexture.textureName;
            _mainMenuManager.currentRaider.raiderData.avatar.FaceTexture = changeTexture.texture;
            // Update the UI.
            UpdateUI();
            _mainMenuManager.UpdateSprites();
        }
    }

    /// <summary>
    /// Change the hair of the Raider when pressing one of the Hair options.
    /// </summary>
    /// <param name="changeTexture">Button with the texture</param>
    public void ChangeHairApearance(ChangeAppearanceTexture changeTexture)
    {
        // Check if it's the same hair sprite to don't update ui for nothing.
        if (_mainMenuManager.currentRaider.raiderData.avatar.hair != changeTexture.textureName)
        {

            // Set the texture name and the tetxuture.
            _mainMenuManager.currentRaider.raiderData.avatar.hair = changeTexture.textureName;
            _mainMenuManager.currentRaider.raiderData.avatar.HairTexture = changeTexture.texture;
            // Update the UI.
            UpdateUI();
            _mainMenuManager.UpdateSprites();

        }
    }

    /// <summary>
    /// Convert the texture loaded into a sprite to paint in the UI.
    /// </summary>
    /// <param name="tex">Texture loaded in the Change Appearance Method</param>
    public Sprite TextureToSprite(Texture2D tex)
    {
        // Get the number of columns depending on the widht of the texture.
        int cols = tex.width / width;
        // Set the index for the sprite in the texture. Please check the organization of chars by columns in the texture.
        var index = SpriteHelper.GetRowAndColumnWithIndex(faceIndex, cols);

        // Rect y counts from the bottom, so row r starts at height - 32 - r * 32; a
        // pixels-per-unit of 32 matches the cell height.
        return Sprite.Create(tex, new Rect(index.Item2 * width, tex.height - height - index.Item1 * height, width, height), new Vector2(0.5f, 0.5f), 32f);
    }

    /// <summary>
    /// Method for change the name of the Raider.
    /// </summary>
    public void ChangeName()
    {
        if (GameManager.PlayerRaiders.ActiveRaider.guildRaider)
        {
            GameManager.LogErrorManager.NotAllowedGuildMessage();
            return;
        }
        _mainMenuManager.currentRaider.raiderData.name = RaiderNameInput.text;
    }

    /// <summary>
    /// Method for validating the name and marking it in red when it is too short.
    /// </summary>
    public void ValidateName()
    {
        // Check name. If it is too short, mark it in red.
        if (RaiderNameInput.text.Length < 4)
        {
            RaiderNameInput.textComponent.color = Color.red;    
            return;
        }  
        
        RaiderNameInput.textComponent.color = Color.black;
             

    }

    #region NewAppearances
    /// <summary>
    /// Uses Contains and checks in order, so the first matching body decides the list; for example,
    /// a body containing WHITE_ELF_BASIC_BODY is caught before FAIRY_BASIC_BODY is tested. An
    /// unknown or null body returns BALD.
    /// </summary>
    public string[] CheckHairsByBody()
    {
        string body = _mainMenuManager.currentRaider.raiderData.avatar.body;
        if (body != null)
        {
            if (body.Contains("HUMAN_FEMALE_WHITE_FEMALE_BASIC_BODY"))
            {
                return new string[] { "SHORT_FEMALE_BLUE_HAIR", "SHORT_FEMALE_RED_HAIR" };
            }
            if (body.Contains("HUMAN_BLACK_MALE_BASIC_BODY"))
            {
                return new string[] { "BASIC_BLACK_HAIR", "BASIC_BROWN_HAIR", "STYLED_BROWN_HAIR", "STYLED_DIRTY_BLONDE_HAIR" };
            }
            if (body.Contains("HUMAN_WHITE_MALE_BASIC_BODY"))
            {
                return new string[] { "BASIC_BLACK_HAIR", "BASIC_BROWN_HAIR", "STYLED_BROWN_HAIR", "STYLED_DIRTY_BLONDE_HAIR" };
            }
            if (body.Contains("BLUE_ELF_BASIC_BODY"))
            {
                return new string[] { "LONG_PINK_HAIR", "LONG_PURPLE_HAIR" };
            }
            if (body.Contains("WHITE_ELF_BASIC_BODY"))
            {
                return new string[] { "PIXIE_BLUE_HAIR", "PIXIE_GREEN_HAIR" };
            }
            if (body.Contains("FAIRY_BASIC_BODY"))
            {
                return new string[] { "LONG_FEMALE_BUN", "LONG_BROWN_HAIR" };
            }

            if (body.Contains("RENGA_AGENT_BASIC_BODY"))
            {
                return new string[] { "RENGA_AGENT_HAIR" };
            }

            if (body.Contains("RENGA_ROBOT_BASIC_BODY"))
            {
                return new string[] { "RENGA_ROBOT_HELM" };
            }

            if (body.Contains("RENGA_SAMURAI_BASIC_BODY"))
            {
                return new string[] { "RENGA_SAMURAI_HELM" };
            }

        }
        return new string[] { "BALD" };
    }

    /// <summary>
    /// Same ordered matching as hair; an unknown or null body falls back to the first basic female
    /// face.
    /// </summary>
    public string[] CheckFacesByBody()
    {
        string body = _mainMenuManager.currentRaider.raiderData.avatar.body;

        if (body != null)
        {
            if (body.Contains("HUMAN_FEMALE_WHITE_FEMALE_BASIC_BODY"))
            {
                return new string[] { "HUMAN_FEMALE_BASIC_FACE_1", "HUMAN_FEMALE_BASIC_FACE_2" };
            }
            if (body.Contains("HUMAN_BLACK_MALE_BASIC_BODY"))
            {
                return new string[] { "HUMAN_BLACK_MALE_BASIC_FACE_1", "HUMAN_BLACK_MALE_FACE_2", "HUMAN_BLACK_MALE_FACE_SCARRED" };
            }
            if (body.Contains("HUMAN_WHITE_MALE_BASIC_BODY"))
            {
                return new string[] { "HUMAN_WHITE_MALE_BASIC_FACE_1", "HUMAN_WHITE_MALE_FACE_SCARRED" };
            }
            // Any body containing HUMAN_WHITE_MALE_BASIC_BODY has already returned above, so this
            // branch matches only bodies without that text.
            if (body.Contains("HUMAN_WHITE_MALE_OLD_BASIC_BODY"))
            {
                return new string[] { "HUMAN_WHITE_MALE_OLD_MAN_FACE_1", "HUMAN_WHITE_MALE_OLD_MAN_FACE_2", "HUMAN_WHITE_MALE_OLD_MAN_FACE_3" };
            }
            if (body.Contains("BLUE_ELF_BASIC_BODY"))
            {
                return new string[] { "BLUE_ELF_FACE_1" };
            }
            if (body.Contains("WHITE_ELF_BASIC_BODY"))
            {
                return new string[] { "WHITE_ELF_FACE_1" };
            }
            if (body.Contains("DARK_ELF_BASIC_BODY"))
            {
                return new string[] { "DARK_ELF_FACE_1", "DARK_ELF_FACE_2" };
            }
            if (body.Contains("SKELETON_BASIC_BODY"))
            {
                return new string[] { "SKELETON_FACE_1" };
            }
            if (body.Contains("ORC_BASIC_BODY"))
            {
                return new string[] { "ORC_FACE_1", "ORC_FACE_2" };
            }
            if (body.Contains("FAIRY_BASIC_BODY"))
            {
                return new string[] { "FAIRY_FACE_1", "FAIRY_FACE_2" };
            }
            if (body.Contains("TIGRESS_BASIC_BODY"))
            {
                return new string[] { "TIGRESS_FACE_1", "TIGRESS_FACE_2" };
            }
            if (body.Contains("RENGA_AGENT_BASIC_BODY"))
            {
                return new string[] { "RENGA_AGENT_FACE" };
            }

            if (body.Contains("RENGA_ROBOT_BASIC_BODY"))
            {
                return new string[] { "RENGA_ROBOT_FACE" };
            }

            if (body.Contains("RENGA_SAMURAI_BASIC_BODY"))
            {
                return new string[] { "RENGA_SAMURAI_FACE" };
            }
        }

        return new string[] { "HUMAN_FEMALE_BASIC_FACE_1" };

    }
    #endregion
}
