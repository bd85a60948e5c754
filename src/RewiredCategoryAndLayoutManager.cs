using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// Enables and disables the player's controller map categories, and switches the controller
/// maps between the default layout and the switched one (confirm and cancel buttons swapped, as on
/// Nintendo pads). Keeps which categories are on, so a layout change carries them over.
/// </summary>
public class RewiredCategoryAndLayoutManager : PersistentSingleton<RewiredCategoryAndLayoutManager>
{
    private const int LayoutDefault = 0;
    private const int LayoutSwitched = 1;

    public int playerId;
    [Tooltip("Category switched by SetMapsEnabled(bool).")]
    public int defaultCategory = RewiredConsts.Category.MAP;

    private readonly HashSet<int> _enabledCategories = new HashSet<int>();
    private int _layout = LayoutDefault;

    private Player RewiredPlayer
    {
        get { return ReInput.players.GetPlayer(playerId); }
    }

    public void SetMapsEnabled(bool enabled)
    {
        SetMapsEnabled(enabled, defaultCategory);
    }

    public void SetMapsEnabled(bool enabled, int category)
    {
        if (enabled)
            _enabledCategories.Add(category);
        else
            _enabledCategories.Remove(category);
        RewiredPlayer.controllers.maps.SetMapsEnabled(enabled, category, _layout);
    }

    public void DisableAllMaps()
    {
        _enabledCategories.Clear();
        RewiredPlayer.controllers.maps.SetAllMapsEnabled(false);
    }

    public void SetLayoutSwitched()
    {
        ChangeLayout(LayoutSwitched);
    }

    public void SetLayoutDefault()
    {
        ChangeLayout(LayoutDefault);
    }

    private void ChangeLayout(int layout)
    {
        if (layout == _layout)
            return;
        Player player = RewiredPlayer;
        foreach (int category in _enabledCategories)
        {
            player.controllers.maps.SetMapsEnabled(false, category, _layout);
            player.controllers.maps.SetMapsEnabled(true, category, layout);
        }
        _layout = layout;
    }
}
