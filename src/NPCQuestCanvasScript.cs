/*
 * Adds quest markers for one quest at a time to the camera-facing canvas. SetQuestAvailable shows
 * the available-quest marker. SetQuestOnProgress binds _questID, fills in the localized
 * description, the icons and the progress from QuestManager, and subscribes UpdateProgress and
 * QuestFinished to QuestManager's events. Both handlers ignore ids other than _questID.
 */
using UnityEngine;
using UnityEngine.UI;

public class NPCQuestCanvasScript : NPCCanvasScript
{
    public GameObject availableQuestMarker;
    public GameObject questDescriptionBubble;
    public GameObject onProgress;
    public GameObject onProgressImageOnly;
    public TextMeshProUGUILanguage descText;
    public Image[] icon;
    public TMPro.TextMeshProUGUI progressText;
    public GameObject completed;

    private string _questID;

    private void Update()
    {
        UpdateLookAtPlayer();
    }

    public void SetQuestAvailable()
    {
        availableQuestMarker.SetActive(true);
        questDescriptionBubble.SetActive(false);
    }

    public void SetQuestOnProgress(string id)
    {
        availableQuestMarker.SetActive(false);
        questDescriptionBubble.SetActive(true);
        // IsHideQuestProgress chooses between the counter view and the image-only view.
        onProgress.SetActive(!Singleton<QuestManager>.Instance.IsHideQuestProgress(id));
        onProgressImageOnly.SetActive(Singleton<QuestManager>.Instance.IsHideQuestProgress(id));
        completed.SetActive(false);

        _questID = id;

        descText.stringText = Singleton<QuestManager>.Instance.GetQuestDescriptions(id);
        // The description holds one string per language, indexed by the saved language value.
        descText.text = descText.stringText[(int)SaveLoadDataManager.Instance.GetLanguage];
        foreach(Image image in icon)
        {
            image.sprite = Singleton<QuestManager>.Instance.GetQuestIcon(id);
        }

        if (!Singleton<QuestManager>.Instance.IsQuestComplete(id))
        {
            UpdateProgress(id);

            onProgress.SetActive(!Singleton<QuestManager>.Instance.IsHideQuestProgress(id));
            onProgressImageOnly.SetActive(Singleton<QuestManager>.Instance.IsHideQuestProgress(id));
            completed.SetActive(false);
        }
        else
        {
            // For an already finished quest, QuestFinished hides both progress views and shows the
            // completed marker.
            QuestFinished(_questID);
        }

        // Removing before adding keeps a single subscription when SetQuestOnProgress is called
        // again, so each event updates the canvas once.
        Singleton<QuestManager>.Instance.OnAddProgress.RemoveListener(UpdateProgress);
        Singleton<QuestManager>.Instance.OnAddProgress.AddListener(UpdateProgress);

        Singleton<QuestManager>.Instance.OnQuestFinish.RemoveListener(QuestFinished);
        Singleton<QuestManager>.Instance.OnQuestFinish.AddListener(QuestFinished);
    }

    void UpdateProgress(string id)
    {
        if(id == _questID)
        {
            QuestData data = Singleton<QuestManager>.Instance.GetQuestData(id);
            // The text reads as current over maximum, for example "2/5".
            progressText.text = data.CurrentProgress + "/" + Singleton<QuestManager>.Instance.GetMaxProgress(data);
        }
    }

    void QuestFinished(string id)
    {
        if(id == _questID)
        {
            onProgress.SetActive(false);
            onProgressImageOnly.SetActive(false);
            completed.SetActive(true);
        }
    }
}
