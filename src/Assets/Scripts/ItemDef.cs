/*
 * Item asset whose itemName is both shown and used as the item object's name.
 */
using UnityEngine;

public class ItemDef : ScriptableObject
{
    public string itemName;
}
