/*
 * Builds one row of the save-game list on the scroll-list camera: an icon plus two text lines.
 * Create makes the widgets, places the row at entryIndex * GetHeight(), then calls Assign. Assign
 * picks the icon from the save or load mode and the local or cloud mode, then shows the entry's
 * slot text and campaign text.
 */
using UnityEngine;

public class LoadSaveEntry {
    
    // System
    SystemRegistry mReg;
    GameObject parent;

    // Entry
    int entryIndex;
    ScreenSprite icon;
    FontBasic fontSlotInfo;
    FontBasic fontCampaignInfo;

    // Display properties
    float COL_1 = 0.020f;
    float COL_2 = 0.140f;
    float localScale = 1.1f;

    public LoadSaveEntry(SystemRegistry reg, GameObject _parent) {
        mReg = reg;
        parent = _parent;
    }

    /// <summary>
    /// The icon is first built with the local-load image, and Assign swaps its material at once to
    /// match the modes.
    /// </summary>
    public void Create(int _entryIndex, GameSavesEntry entry, int loadSaveMode, int localCloudMode) {

        // store properties
        entryIndex = _entryIndex;


        // text
        fontSlotInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.camera, localScale);
        fontSlotInfo.transform.parent = parent.transform;
        fontSlotInfo.SetColorMaterial(GameConfiguration.COLOR_TEXT);

        // attribs
        fontCampaignInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.camera, localScale);
        fontCampaignInfo.transform.parent = parent.transform;

        // icon
        icon = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.camera, 1, 1, "icon_load.png", localScale * 1.3f);
        icon.transform.parent = parent.transform;

        // position ysPos = entryIndex * yInc
        SetPosition((float)entryIndex * GetHeight());

        // assign
        Assign(entry, loadSaveMode, localCloudMode);
    }

    public void SetPosition(float yPos) {
        icon.SetPosition(COL_1, yPos + 0.030f, -2f);
        fontSlotInfo.SetPosition(COL_2, yPos + 0.050f, -2f);
        fontCampaignInfo.SetPosition(COL_2, yPos + 0.100f, -2f);
    }

    /// <summary>
    /// Any loadSaveMode other than MODE_SAVE gets a load icon, and any localCloudMode other than
    /// MODE_LOCAL gets a cloud icon.
    /// </summary>
    public void Assign(GameSavesEntry entry, int loadSaveMode, int localCloudMode) {

        if (loadSaveMode == GameSavesList.MODE_SAVE) {
            // save
            if (localCloudMode == GameSavesList.MODE_LOCAL) {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_save.png"));
            } else {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_cloud_save.png"));
            }
        } else {
            // load
            if (localCloudMode == GameSavesList.MODE_LOCAL) {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_load.png"));
            } else {
                icon.ChangeMaterial(mReg.factory.GetMaterial("icon_cloud_load.png"));
            }
        }

        // slot info
        fontSlotInfo.SetText(entry.content);

        // campaign info
        fontCampaignInfo.SetText(entry.campaignInfo);
    }

    /// <summary>
    /// This is the fixed spacing between rows. For example, entryIndex 2 is placed at yPos 0.4.
    /// </summary>
    public static float GetHeight() {
        return 0.2f;
    }
}
