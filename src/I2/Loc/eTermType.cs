/*
 * Term types from Text through Object; Text is first, so it is the default.
 */
using UnityEngine;
using System;

namespace I2.Loc
{
    public enum eTermType				 { Text, Font, Texture, AudioClip, GameObject, Sprite, Material, Object }
}
