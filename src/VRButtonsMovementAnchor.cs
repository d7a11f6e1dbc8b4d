/*
 * Marks the object that VRButtonsMovementController finds and follows.
 */
using UnityEngine;

public class VRButtonsMovementAnchor : MonoBehaviour {}
