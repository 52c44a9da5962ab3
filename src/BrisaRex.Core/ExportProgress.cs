namespace BrisaRex.CSI;

/// <summary>
/// Represents progress information for all exports
/// </summary>
/// <param name="OverallLabel">The current overall step label.</param>
/// <param name="OverallStep">The current overall step number.</param>
/// <param name="OverallTotal">The total number of overall steps.</param>
/// <param name="StepLabel">The current step-specific label.</param>
/// <param name="StepValue">The current step progress value.</param>
/// <param name="StepTotal">The total for the current step.</param>
public record ExportProgress(
    string OverallLabel,
    int OverallStep,
    int OverallTotal,
    string StepLabel,
    int StepValue,
    int StepTotal
);
