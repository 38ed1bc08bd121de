/*
 * Electric-box interactable for a wire-switch minigame. It stays locked until the GameManager
 * raises OnMatiLampuMati. After that, each Execute toggles the box, plays a sound, shows or hides
 * the wire panel and toggles first-person control. While IsMatiLampu is true, each Execute also
 * resets the switch counter and raises OnElectricBoxOpen. SwitchChange sums points, and when the
 * total equals four it clears IsMatiLampu and advances the "Listrik1" quest.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTriggerEnterElectricBox : MonoBehaviour, ITriggerEvent
{
    public GameObject AmogusPanel;
    public Transform WireLeftPanel;
    public Transform WireRightPanel;
    
    private int _onCount;
    private bool _isElectricBoxOpen;
    [Header("Amogus")]
    private int _switchCount = 4;

    public UnityEvent OnElectricBoxOpen = new UnityEvent();

    private bool _cannotOpenElectricBox = true;

    private void Awake()
    {
        // Shuffles both wire panels once, so each session starts with the wires in a random order.
        RandomizeWires(WireLeftPanel);
        RandomizeWires(WireRightPanel);
        
        _cannotOpenElectricBox = true;
        SceneInstance<GameManager>.Instance.OnMatiLampuMati.AddListener(() =>
        {
            _cannotOpenElectricBox = false;
        });
    }

    public void Execute()
    {
        // Locked, it stays shut: the player's interaction is put back in step with it.
        if (_cannotOpenElectricBox)
        {
            SceneInstance<GameManager>.Instance.playerInteractScript.HasEntered = false;
            return;
        }

        // The panel is shown when first-person control is currently enabled, and that control is
        // then flipped, so the panel and the control always swap together.
        _isElectricBoxOpen = !_isElectricBoxOpen;

        Singleton<AudioManager>.Instance.PlayAudio(_isElectricBoxOpen ? "openElectric" : "closeElectric");

        // Nyalakan panel kabel jika belum nyala.
        AmogusPanel.SetActive(!SceneInstance<GameManager>.Instance.PlayerScript.IsDisableFirstPerson);

        // Non aktifkan kontrol firstperson
        SceneInstance<GameManager>.Instance.PlayerScript.DisableFirstPerson(!SceneInstance<GameManager>.Instance.PlayerScript.IsDisableFirstPerson);

        // Jika lampu mati, bisa minigame amogus
        if (SceneInstance<GameManager>.Instance.IsMatiLampu)
        {
            // Resets on every Execute during the outage, so closing and reopening the box restarts
            // the count.
            _onCount = 0;
            OnElectricBoxOpen?.Invoke();
        }
    }

    public void SwitchChange(int points)
    {
        _onCount += points;

        // Example: four calls of +1 reach 4 and restore power. A sum that returns to 4 later adds
        // quest progress again.
        if (_onCount == _switchCount)
        {
            SceneInstance<GameManager>.Instance.IsMatiLampu = false;

            Singleton<QuestManager>.Instance.AddQuestProgress("Listrik1", 1);
        }
    }

    private void RandomizeWires(Transform wire)
    {
        for (int i = 0; i < wire.childCount; i++)
        {
            // Swaps each child with a random sibling, which may be itself. Positions are only
            // permuted, never lost or duplicated.
            int randomIndex = Random.Range(0, wire.childCount);
            
            Vector3 tempPosition = wire.GetChild(i).position;
            wire.GetChild(i).position = wire.GetChild(randomIndex).position;
            wire.GetChild(randomIndex).position = tempPosition;
        }
    }
}
