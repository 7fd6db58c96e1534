using System;

namespace VELVAVIK.Framework.Expression
{
    /// <summary>
    /// One step in a member path (property or indexer).
    /// </summary>
    public interface IMemberInfoExpression
    {
        Type ReturnType { get; }
    }
}
