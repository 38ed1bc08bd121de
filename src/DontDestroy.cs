/*
 * Keeps one root object alive across scene loads; objects attached under it through AttachObject
 * persist with it.
 */
using UnityEngine;

public class DontDestroy : Singleton<DontDestroy>
{
    public void AttachObject(GameObject obj)
    {
        obj.transform.SetParent(this.transform);
    }
    
    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(this);
    }
}
