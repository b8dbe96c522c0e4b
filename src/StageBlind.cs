/*
 * Declares a stage subclass that adds no members of its own.
 */
using UnityEngine;
using RennoTro;

public class StageBlind : Stage {
}
