using System;
using System.Windows.Forms;
using TalreLio.CodeItRight.RulesEngine;
using TalreLio.CodeObjectModel.Metrics;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Controls;

namespace TalreLio.CodeItRight.Controls.Metrics
{
    #region NormalizationBy

    /// <summary>
    /// Specifies what affects normalization by
    /// <see cref="MetricsView.Normalization"/>.
    /// </summary>
    public enum NormalizationBy
    {
        /// <summary>
        /// Type metrics.
        /// </summary>
        Type,
        /// <summary>
        /// Namespace metrics.
        /// </summary>
        Namespace,
        /// <summary>
        /// Project metrics.
        /// </summary>
        Project,
        /// <summary>
        /// Solution metrics.
        /// </summary>
        Solution
    }
    #endregion
}
