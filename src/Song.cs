/*
 * Holds one song's settings, either filled with fixed defaults or parsed from one split CSV row.
 * The row's eleven columns map in order to level, path, name, price, price type, the three box
 * percents, max box, theme and version.
 */
using System;
using UnityEngine;


public class Song
{
	public int Level;
	public string Path;
	public string Name;
	public int Price;
	public Currency PriceType;
	public float Velocity;
	public int BoxPercent1;
	public int BoxPercent2;
	public int BoxPercent3;
	public int MaxBox;
	public int Theme;
	public int Version;
	public SongObjectType SongType;

	public Song()
	{
		Level = 0;
		Name = string.Empty;
		Path = string.Empty;
		PriceType = Currency.NONE;
		Price = 0;
		Velocity = 1;
		BoxPercent1 = 50;
		BoxPercent2 = 50;
		BoxPercent3 = 50;
		MaxBox = 3;
		Theme = 1;
		Version = 0;
		SongType = SongObjectType.NORMAL;
	}

	/// <summary>
	/// Velocity and SongType are not read from the row, so they stay 1 and NORMAL. A short row or a
	/// non-numeric cell throws from the indexer, int.Parse or Enum.Parse.
	/// </summary>
	public Song(string[] strs)
	{
		Level = int.Parse(strs[0]);
		Path = strs[1];
		Name = strs[2];
		Price = int.Parse(strs[3]);
		PriceType = (Currency)Enum.Parse(typeof(Currency), strs[4]);
		Velocity = 1;
		BoxPercent1 = int.Parse(strs[5]);
		BoxPercent2 = int.Parse(strs[6]);
		BoxPercent3 = int.Parse(strs[7]);
		MaxBox = int.Parse(strs[8]);
		Theme = int.Parse(strs[9]);
		Version = int.Parse(strs[10]);
		SongType = SongObjectType.NORMAL;
	}
}
