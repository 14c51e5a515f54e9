/*
 * Plain data holder for four edge positions and a border thickness.
 */
using UnityEngine;

public class StageBorder2
{
	public float top;

	public float bottom;

	public float left;

	public float right;

	public float borderSize;
}
