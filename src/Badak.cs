/*
 * Obstacle subtype that adds no members of its own.
 */
using UnityEngine;

public class Badak : Obstacle
{
}
