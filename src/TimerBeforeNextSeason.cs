using System;
using TMPro;
using UnityEngine;

public class TimerBeforeNextSeason : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_timeText;
    [SerializeField] private int m_year = 2023;
    [SerializeField] private int m_month;
    [SerializeField] private int m_day;
    [SerializeField] private int m_hour = 0;
    [SerializeField] private int m_minit = 0;
    [SerializeField] private int m_seconds = 0;

    DateTime targetDate;
    TimeSpan timeUntilTarget;

    private void Awake()
    {
        // The DateTime constructor throws if month or day is left at 0, so both must be set in the
        // inspector.
        targetDate = new DateTime(m_year, m_month, m_day, m_hour, m_minit, m_seconds);
    }

    private void Update()
    {
        // On log ou stocke le temps avant la saison suivante, on se base sur le timer de l'ordi cliens
        // Uses the local clock. After the target date has passed, the span becomes negative.
        timeUntilTarget = targetDate - DateTime.Now;
        var day = timeUntilTarget.Days;
        var hour = timeUntilTarget.Hours;
        var minit = timeUntilTarget.Minutes;
        var seconds = timeUntilTarget.Seconds;

        m_timeText.text = $"{day} jours, {hour} heures, {minit} minutes, {seconds} secondes";
    }
}
