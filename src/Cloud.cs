/*
 * A SimpleMover subclass that adds nothing; all its behavior is inherited.
 */
using UnityEngine;

public class Cloud : SimpleMover
{
}
