/*
 * Exposes GetGLPostingDocumentId, which returns a Guid.
 */
using System;

namespace PelriNo.Interfaces
{
    public interface IGLPostingHistory
    {
        Guid GetGLPostingDocumentId();
    }
}
