/*
 * Base for horizontal toggle lists of character customization options. On Start it loads every
 * option for the subclass's slot from game data, adds a toggle for each one, and turns on the
 * toggle whose PresetID matches the subclass's current ID. Subclasses supply the slot, the current
 * ID and which options start visible, and OnStarted fires once all toggles exist.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseCharacterCustomization : HorizontalToggleList<GameDataCharacterCustomization>
{
    [SerializeField] 
    protected CharacterCustomizationToggle prefab;
    
    [SerializeField] 
    protected ScrollRect scrollRect;

    [SerializeField] 
    protected HopeButton leftArrow;

    [SerializeField]
    protected HopeButton rightArrow;

    public event Action OnStarted;

    protected override BaseTAToggleWithEvent<GameDataCharacterCustomization> togglePrefab => prefab;

    protected override ScrollRect scroll => scrollRect;

    protected override HopeButton leftButton => leftArrow;

    protected override HopeButton rightButton => rightArrow;


    /// <summary>
    /// Turns on each toggle whose PresetID matches the current ID and makes it the current data; it
    /// does not turn any other toggle off itself.
    /// </summary>
    public void ResetToggle()
    {
        foreach (var item in items)
        {
            if (item.Data.PresetID == GetCurrentID())
            {
                currentData = item.Data;
                item.isOn = true;
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        var data = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetCharacterCustomizationBySlot(GetSlot());

        foreach(var customizationData in data)
        {
            BaseTAToggleWithEvent<GameDataCharacterCustomization> item = AddElement(customizationData);
            // Options hidden here are still created, so a later filter can show them.
            item.gameObject.SetActive(IsActiveOnStart(customizationData));
            if (GetCurrentID() == customizationData.PresetID)
            {
                currentData = customizationData;
                item.isOn = true;
            }
        }

        OnStarted?.Invoke();
    }

    protected abstract CharacterCustomizationSlot GetSlot();
    protected abstract string GetCurrentID();

    /// <summary>
    /// Tints each toggle's target graphic with the color of its option.
    /// </summary>
    protected void SetToggleImageColor()
    {
        foreach (var item in items)
        {
            item.targetGraphic.color = item.Data.GetColor();
        }
    }

    protected virtual bool IsActiveOnStart(GameDataCharacterCustomization customizationData)
    {
        return true;
    }
}
