/*
 * States a player can be in; FlatOwner never sees players who are Hiding.
 */
using UnityEngine;

public enum PlayerState
{
    Normal,
    Hiding,
    Eating,
    Sleeping,
    Pooping,
    Showering,
    Incapitated
}
