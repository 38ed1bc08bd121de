using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows exactly one random child, or none when canAllInactive is set.
/// </summary>
public class ChildRandomizer : MonoBehaviour
{
    public bool canAllInactive;
    private List<GameObject> children = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        // Children are collected into a list first so they can be indexed by the random pick.
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }

        foreach (var child in children)
        {
            child.SetActive(false);
        }

        // Int Range excludes the upper bound: with 3 children and canAllInactive it yields -1..2,
        // where -1 leaves all hidden.
        var childIdx = Random.Range(canAllInactive? -1 : 0, children.Count);
        if (childIdx != -1)
            children[childIdx].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
