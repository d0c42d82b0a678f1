/*
 * Serializable sticker size choice: Small, Medium or Large, from zero upward.
 */
using System;

namespace Daltara.Stickers
{
    [Serializable]
    public enum StickerSize
    {
        Small,
        Medium,
        Large,
    }
}
