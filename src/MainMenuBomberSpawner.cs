/*
 * On scene start, repeatedly waits spawnDelay seconds, then has the assigned spawner send a bomber
 * toward target, repeating while the object stays active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuBomberSpawner : SceneInstance<MainMenuBomberSpawner>
{
    public CustomerNPCSpawner spawner;
    public float spawnDelay;
    public Transform target;
    public SatpamScript satpam;
    
    private void Start() {
        StartCoroutine(Spawn());
    }

    private void Update() 
    {
    }

    private IEnumerator Spawn()
    {            
        yield return new WaitForSeconds(spawnDelay);
        spawner.SpawnBomber(target);
        // Starting a fresh coroutine makes each wait begin only after the previous spawn.
        StartCoroutine(Spawn());
    }
}
