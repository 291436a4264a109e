/*
 * A map button for one continent. The static CurrentContinent is shared by every instance and
 * holds the selected continent. Clicking the selected continent again opens the story map
 * selection window, and each button's Update shows the selection line only on the matching button.
 * Locked continents are greyed out and show a tooltip instead.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UIStageButton : UIButton
{
    public static class StringKey
    {
        public static readonly string SelectLine = "SelectLine";
        public static readonly string OnSelectContinent = "OnSelectContinent";
    }

    public static int CurrentContinent = 1;

    public int Continent;
    public GameObject goSelectLine;

    void Awake()
    {
        goSelectLine = transform.FindChild(StringKey.SelectLine).gameObject;

        // The default handler is added only when no click handler was assigned beforehand.
        if (onClick.Count <= 0)
        {
            onClick.Add(new EventDelegate(ProcessSelect));
        }

        // Example: with 5 continents and easy-story progress at 2, continents 3 to 5 are locked
        // and 1 to 2 stay open.
        bDisable = (Continent <= Singleton<AccountInfo>.instance.stage.ContinentNum &&
                    Continent > Singleton<AccountInfo>.instance.stage.GetStory_EasyContinent());

        if (bDisable)
        {
            defaultColor = Color.gray;
        }
    }

    private bool bDisable = false;
    protected override void OnClick()
    {
        if (bDisable)
        {
            Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(Localization.Get(LocKeys.Warning),
                "Closed");
            return;
        }

        // The static current guard skips the click while another button's handlers are running.
        if (current == null && isEnabled)
        {
            current = this;

            EventDelegate.Execute(onClick);

            current = null;
        }
    }

    /// <summary>
    /// The first click selects this continent, and a second click on the same one opens the window.
    /// </summary>
    void ProcessSelect()
    {
        if (CurrentContinent == Continent)
        {
            Popup_StorySelectMap.instance.OpenWindow(CurrentContinent);
        }
        CurrentContinent = Continent;
    }

    void Update()
    {
        // Because of ExecuteInEditMode this also runs in the editor, and there the child may not
        // have been looked up yet.
        if (goSelectLine == null)
        {
            return;
        }

        if (CurrentContinent == Continent)
        {
            if (goSelectLine.activeSelf == false)
            {
                goSelectLine.SetActive(true);
            }
        }
        else
        {
            if (goSelectLine.activeSelf == true)
            {
                goSelectLine.SetActive(false);
            }
        }
    }
}
