/*
 * Declares a predicate that takes a float level and returns true or false.
 */
using UnityEngine;
using UnityEngine.UI;

internal delegate bool JudgeLevel(float lv);
