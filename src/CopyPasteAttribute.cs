/*
 * An empty Unity PropertyAttribute that carries no data and serves only as a marker.
 */
using UnityEngine;

public class CopyPasteAttribute : PropertyAttribute
{
}
