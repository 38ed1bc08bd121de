/*
 * Serializable data record grouping three float billing values: duration, bonus multiplier and
 * price.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Keeps one BillingPrefab UI row per computer, spawned under BillingSpawnParent and labelled "PC
/// #n" by its list position. CreatePC wires a new row's Accept and Reject buttons to the given
/// ComputerSetScript. The other methods address rows by list index. Update pairs row i with
/// GameManager's computers[i], so the two lists must stay in the same order. Each frame it sends
/// remaining and total billing time to rows whose computer reports ShouldUpdateBilling. Removing a
/// row renumbers the rows left behind.
/// </summary>
public class BillingManager : SceneInstance<BillingManager>
{
    [Header("Billing Template")]
    public BillingPrefab UIBillingPrefab;
    public Transform BillingSpawnParent;

    [Header("All PC")]
    public List<BillingPrefab> ListBillingPC;

    // Start is called before the first frame update
    void Start()
    {
        // Start replaces the list with an empty one, so rows set in the Inspector, or added by a
        // CreatePC call before Start, are dropped from it.
        ListBillingPC = new List<BillingPrefab>();
    }

    public void CreatePC(ComputerSetScript css)
    {
        var billing = GameObject.Instantiate(UIBillingPrefab, BillingSpawnParent);
        ListBillingPC.Add(billing);
        // The label uses the count after adding, so the third row created reads "PC #3".
        billing.PCNumberText.text = "PC #" + ListBillingPC.Count;

        billing.Accept.onClick.AddListener(() => css.AcceptBilling());
        billing.Reject.onClick.AddListener(() => css.RejectBilling());
    }

    public void RemoveListBillingPC(int index)
    {
        // index must be a valid position in ListBillingPC.
        var billingObject = ListBillingPC[index].gameObject;

        if (ListBillingPC.Count > 0)
        {
            ListBillingPC.RemoveAt(index);
        }

        Destroy(billingObject);

        // Later rows shift down one place, so with three rows, removing index 0 relabels the
        // remaining two as "PC #1" and "PC #2".
        UpdatePCNumber();
    }

    public void SetBillingState(int index, PCState state)
    {
        ListBillingPC[index].SetBillingState(state);
    }    

    public void SetBillingProposal(int index, float durationSeconds, float totalBonus, bool isSultan)
    {
        // The price comes from GameManager; the second argument is durationSeconds divided by 60,
        // so 120 gives 2.
        ListBillingPC[index].SetBillingProposal(SceneInstance<GameManager>.Instance.GetInitialBillingPrice(durationSeconds, totalBonus, isSultan), durationSeconds/60f);
    }    

    public void UpdatePCNumber()
    {
        for (int i = 0; i < ListBillingPC.Count; i++) 
        {
            ListBillingPC[i].PCNumberText.text = "PC #" + (i + 1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (ListBillingPC.Count > 0)
        {
            for (int i = 0; i < ListBillingPC.Count; i++)
            {
                var computer = SceneInstance<GameManager>.Instance.computers[i];
                // The row reference is tested first, so a destroyed row is skipped.
                if (ListBillingPC[i] && computer.ShouldUpdateBilling())
                {
                    // Remaining time is billingDuration minus timer, so a duration of 120 with a
                    // timer of 90 shows 30 seconds left.
                    ListBillingPC[i].UpdateBilling(computer.billingDuration - computer.timer, computer.billingDuration);
                }
            }
        }


    }
}
