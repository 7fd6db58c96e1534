using System;

namespace VELVAVIK.Framework.Expression
{
    /// <summary>
    /// Ein Schritt in einem Member-Pfad (Eigenschaft oder Indexer).
    /// </summary>
    public interface IMemberInfoExpression
    {
        Type ReturnType { get; }
    }
}
