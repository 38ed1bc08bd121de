/*
 * Tags a GameObject with an EntityEnum value set in the inspector and exposed read-only.
 */
using UnityEngine;

public class EntityEnumFlag : MonoBehaviour
{
    [SerializeField] private EntityEnum _entityEnum;

    public EntityEnum EntityEnum => _entityEnum;
}
