/*
 * Serializable per-glyph record: four Vector3 fields, gradient UVs and an advance.
 */
using System;
using UnityEngine;

[System.Serializable]
public class tk2dFontChar
{
    public Vector3 p0;
    public Vector3 p1;
    public Vector3 uv0;
    public Vector3 uv1;
    public Vector2[] gradientUv;
    public float advance;
}
