/*
 * Serializable pairing of a building type with RenderTexture icons for levels 1 and 2.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct BuildingRenderedTexture
{
	public BaseBuildingType BuildingType;
	public RenderTexture BuildingIconLevel1;
	public RenderTexture BuildingIconLevel2;
}
