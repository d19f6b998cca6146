/*
 * Declares no members of its own, so it behaves exactly as ArenaObject.
 */
using UnityEngine;

public class Knub : ArenaObject
{
}
