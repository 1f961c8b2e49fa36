/*
 * Shows m_Group's object while this console tab is open and hides it on close, after the base
 * ConsoleComponent handling runs.
 */
using System;
using Filament.Debugging.Internal;
using UnityEngine;

/// <summary>
/// Console tab for displaying objective.
/// </summary>
public sealed class ObjectivesComponent : ConsoleComponent {
    [SerializeField] private Transform m_Group = null;

    protected override void OnOpen() {
        base.OnOpen();

        m_Group.gameObject.SetActive(true);
    }

    protected override void OnClose() {
        base.OnClose();

        m_Group.gameObject.SetActive(false);
    }
}
