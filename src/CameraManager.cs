/*
 * Keeps one level camera, one UI camera, one character camera and any number of cutscene cameras
 * as they register or deregister. After every change it recomputes each camera's clear flags,
 * depth and enabled state in UpdateClearFlags. DoFinalKill toggles a mode that switches the
 * character camera on or off through the same recompute.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using GameState;


public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last manager to wake is the one kept here.
    /// </summary>
    public static CameraManager _instance;

    private CameraInstance _levelCamera;
    private CameraInstance _uiCamera;
    private CameraInstance _characterCamera;
    private List<CameraInstance> _cutsceneCamera = new List<CameraInstance>();

    // Final Kill
    private bool _finalKillMode = false;

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Level, Characters and UI each replace any earlier camera of that type; Cutscene cameras are
    /// added to the list.
    /// </summary>
    public void RegisterCamera(CameraInstance camera, CameraInstance.Type type)
    {
        switch (type)
        {
            case CameraInstance.Type.Level:
                _levelCamera = camera;
                break;
            case CameraInstance.Type.Cutscene:
                _cutsceneCamera.Add(camera);
                break;
            case CameraInstance.Type.Characters:
                _characterCamera = camera;
                break;
            case CameraInstance.Type.UI:
                _uiCamera = camera;
                break;
        }

        UpdateClearFlags();
    }

    /// <summary>
    /// For the single-slot types the slot is cleared no matter which camera is passed in; only
    /// Cutscene removal matches the exact camera.
    /// </summary>
    public void Deregister(CameraInstance camera, CameraInstance.Type type)
    {
        switch (type)
        {
            case CameraInstance.Type.Level:
                _levelCamera = null;
                break;
            case CameraInstance.Type.Cutscene:
                _cutsceneCamera.Remove(camera);
                break;
            case CameraInstance.Type.Characters:
                _characterCamera = null;
                break;
            case CameraInstance.Type.UI:
                _uiCamera = null;
                break;
        }

        UpdateClearFlags();
    }

    private void UpdateClearFlags()
    {
        // Unity's bool conversion is false for destroyed cameras as well as for null ones.
        if (_levelCamera)
        {
            _levelCamera._camera.clearFlags = CameraClearFlags.SolidColor;

            _levelCamera._camera.depth = 0;
            // The level camera is disabled while any cutscene camera is registered.
            _levelCamera._camera.enabled = _cutsceneCamera.Count <= 0;
        }

        if (_uiCamera)
        {
            // The UI camera clears nothing when a level or cutscene camera draws beneath it; it
            // clears to a solid color only when it is alone.
            _uiCamera._camera.clearFlags = _levelCamera || _cutsceneCamera.Count > 0 ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
            _uiCamera._camera.depth = 3;
        }

        if (_characterCamera)
        {
            // Clearing depth only lets the character camera draw over the depth-0 and depth-3
            // images, and it is enabled only in final kill mode.
            _characterCamera._camera.clearFlags = CameraClearFlags.Depth;
            _characterCamera._camera.depth = 4;

            _characterCamera._camera.enabled = _finalKillMode;
        }

        if (_cutsceneCamera.Count > 0)
        {
            foreach (var cutscene in _cutsceneCamera)
            {
                // A cutscene camera clears to its skybox when it has a Skybox component, and to a
                // solid color otherwise.
                CameraClearFlags flags = cutscene._camera.gameObject.GetComponent<Skybox>() ? CameraClearFlags.Skybox : CameraClearFlags.SolidColor;

                cutscene._camera.clearFlags = flags;
                cutscene._camera.depth = 0;
            }
        }
    }

    public void DoFinalKill(bool enabled)
    {
        _finalKillMode = enabled;
        UpdateClearFlags();
    }
}
