/*
 * Kinds of objects the player can use, from hiding places to distractions.
 */
using UnityEngine;

public enum InteractionObjectType
{
    HidingPlace,
    NeedFulfillment_Food,
    NeedFulfillment_Toilet,
    NeedFulfillment_Shower,
    NeedFulfillment_Sleep,
    Distraction,
}
