/*
 * Defines quality levels and tonemapping modes as enums for colour grading.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace AmplifyColor
{
    public enum Quality { Mobile, Standard }

    public enum Tonemapping { Disabled, Photographic, FilmicHable, FilmicACES}
}
