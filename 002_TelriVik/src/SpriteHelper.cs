/*
 * Splits a flat tile index into two tileset coordinates, given the number of tiles per row.
 */
using System;
using UnityEngine;

public static class SpriteHelper
{
    public static (int rowIndex, int columnIndex) GetRowAndColumnWithIndex (int index, int tilesetWidth)
    {
        if (tilesetWidth <= 0)
        {
            throw new ArgumentException("Tileset Width cannot be 0 or negative");
        }

        int columnIndex = 0;
        // Counts whole widths by repeated subtraction, and the first tuple element holds that
        // count while the second holds the remainder: index 7 with width 3 gives (2, 1). A
        // negative index skips the loop and gives (0, index).
        while (index >= tilesetWidth)
        {
            index -= tilesetWidth;
            columnIndex++;
        }

        int rowIndex = index;
        return (columnIndex, rowIndex);
    }
}
