/*
 * ScriptableObject holding a reward type, whose GetReward plays one sound for each type. Any value
 * other than Lose, Medium or High falls through to the last sound. Subclasses may override
 * GetReward.
 */
using UnityEngine;

public class CasinoItemData : ScriptableObject
{
    [SerializeField] private RewardType _rewardType;
    public RewardType RewardType => _rewardType;

    public virtual void GetReward()
    {
        if (_rewardType == RewardType.Lose)
            AudioManager.Instance.PlayAudio("fart");
        else if (_rewardType == RewardType.Medium)
            AudioManager.Instance.PlayAudio("CasinoMedium");
        else if (_rewardType == RewardType.High)
            AudioManager.Instance.PlayAudio("Celebration");
        else
            AudioManager.Instance.PlayAudio("drama");
    }
}
