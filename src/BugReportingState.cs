/*
 * Lists the stages of a bug report, from idle through submitting the form.
 */
using Unity.Cloud.BugReporting;
using UnityEngine;

public enum BugReportingState
{
    Idle,
    CreatingBugReport,
    ShowingForm,
    SubmittingForm
}
