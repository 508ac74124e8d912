/*
 * Holds inspector data only: a level, two animation flags, and a list of named animations, each
 * with an active flag and a Type value.
 */
using System;
using UnityEngine;

/// <summary>
/// もふもふのモーション設定（レベル、開始モーション、反応するアニメーション）
/// </summary>
public class MofuMofuParameter : MonoBehaviour
{
    public enum Type
    {
        通常,
        反転,
        逆再生,
    }

    [Serializable]
    public class AnimationInfo
    {
        public string name;
        public bool isActive;
        public Type type;
    }

    public int Level;
    public bool StartAnimation;
    public bool NonStopAnimation;
    public AnimationInfo[] AnimationList;
}
