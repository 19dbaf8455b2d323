/*
 * Helpers for copying Revit types. The handler tells a copy to keep the types already in the
 * destination when names clash. The preprocessor deletes the CannotCopyDuplicates warning from
 * each batch of failure messages and lets the transaction continue.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Lannevel.Model
{
    class HideAndAcceptDuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }

    class HidePasteDuplicateTypesPreprocessor : IFailuresPreprocessor
    {
        public FailureProcessingResult PreprocessFailures(
          FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> failureMessages
              = failuresAccessor.GetFailureMessages();

            foreach (FailureMessageAccessor failureMessageAccessor
              in failureMessages)
            {
                FailureDefinitionId failureDefinitionId
                  = failureMessageAccessor.GetFailureDefinitionId();

                // Only this warning is removed. Other failures stay and are handled as usual.
                if (failureDefinitionId
                  == BuiltInFailures.CopyPasteFailures
                    .CannotCopyDuplicates)
                {
                    failuresAccessor.DeleteWarning(
                      failureMessageAccessor);
                }
            }
            return FailureProcessingResult.Continue;
        }
    }
}
