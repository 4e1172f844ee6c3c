/*
 * Marker attribute with no members of its own.
 */
using System;

public class SpriteEffect : Attribute
{
}
