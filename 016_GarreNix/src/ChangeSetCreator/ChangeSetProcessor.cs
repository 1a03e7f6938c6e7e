/*
 * Picks a change-set creator by CreatorMode, initializes it and runs it, recording the outcome in
 * ResultType. The adaptive mode first trial-runs the difference-based creator: it writes a change
 * set, applies it to the old file with XmlPatcher, and compares the patched output with the new
 * file through XmlDifference. The difference-based creator is kept only when those two come out
 * equal; otherwise the comparison-based creator is used.
 */
namespace GarreNix.ChangeSetCreator
{
    public class ChangeSetProcessor
    {
        private readonly string _changeSetFile;
        private readonly string _newDocument;
        private readonly string _oldDocument;

        public ChangeSetProcessor(CreatorMode mode, string oldDocument, string newDocument, string changeSetFile)
        {
            CreatorMode = mode;
            _oldDocument = oldDocument;
            _newDocument = newDocument;
            _changeSetFile = changeSetFile;
        }

        /// <summary>
        /// Leaves the change-set file unset, so every creator built from this instance uses its
        /// default output name.
        /// </summary>
        public ChangeSetProcessor(CreatorMode mode, string oldDocument, string newDocument)
        {
            CreatorMode = mode;
            _oldDocument = oldDocument;
            _newDocument = newDocument;
        }

        public CreatorMode CreatorMode { get; private set; }
        public ResultTypeChangeSetCreator ResultType { get; private set; }

        public bool CreateChangeSets()
        {
            AbstractXmlChangeSetCreator creater;
            // Any CreatorMode value outside the three named ones falls back to the
            // difference-based creator, and that branch ignores a custom change-set file.
            switch (CreatorMode)
            {
                case CreatorMode.ByComparisonNode:
                    creater = string.IsNullOrEmpty(_changeSetFile)
                                  ? new XmlChangeSetCreatorByComparison(_oldDocument, _newDocument)
                                  : new XmlChangeSetCreatorByComparison(_oldDocument, _newDocument, _changeSetFile);
                    break;
                case CreatorMode.AtDifferenceOfNodes:
                    creater = string.IsNullOrEmpty(_changeSetFile)
                                  ? new XmlChangeSetCreatorAtDifference(_oldDocument, _newDocument)
                                  : new XmlChangeSetCreatorAtDifference(_oldDocument, _newDocument, _changeSetFile);
                    break;
                case CreatorMode.Adaptive:
                    creater = CanUseXmlChangeSetCreatorAtDifference();
                    break;
                default:
                    creater = new XmlChangeSetCreatorAtDifference(_oldDocument, _newDocument);
                    break;
            }

            // A failed Init sets ErrorInitialize and stops before creation.
            if (!creater.Init())
            {
                ResultType = ResultTypeChangeSetCreator.ErrorInitialize;
                return false;
            }

            bool result = creater.CreateChangeSets();
            // Failure stores enum value 1 and success stores value 2.
            ResultType = (ResultTypeChangeSetCreator)(!result ? 1 : 2);
            return result;
        }

        /// <summary>
        /// Returns a creator that has not been initialized; the caller runs Init and
        /// CreateChangeSets on it, so when the difference creator is kept its pass is repeated on a
        /// fresh instance and the change set is written again.
        /// </summary>
        private AbstractXmlChangeSetCreator CanUseXmlChangeSetCreatorAtDifference()
        {
            AbstractXmlChangeSetCreator creater = string.IsNullOrEmpty(_changeSetFile)
                                                      ? new XmlChangeSetCreatorAtDifference(_oldDocument, _newDocument)
                                                      : new XmlChangeSetCreatorAtDifference(_oldDocument, _newDocument,
                                                                                            _changeSetFile);

            if (creater.Init())
            {
                bool resultOperation = creater.CreateChangeSets();

                if (resultOperation)
                {
                    // The trial patch output goes to PatchedFile.xml in the current working
                    // directory.
                    string fileSavePatchedFile = System.IO.Path.Combine(System.Environment.CurrentDirectory, "PatchedFile.xml");
                    using (var patcher = new XmlPatcher(_oldDocument, _changeSetFile, fileSavePatchedFile))
                    {
                        resultOperation = patcher.Init();
                        bool resultPatches = resultOperation && patcher.ApplyPatch();
                        // ApplyPatch runs only when the patcher's Init succeeds; a failure of
                        // either sends the selection to the comparison creator.
                        if (resultOperation & resultPatches)
                        {
                            using (var compareFiles = new XmlDifference(_newDocument, fileSavePatchedFile))
                            {
                                resultOperation = compareFiles.Init();
                                if (resultOperation)
                                {
                                    // Equal files keep the difference creator; a difference between
                                    // them switches to the comparison creator.
                                    resultOperation = compareFiles.AreEqual(true);
                                }
                            }
                        }
                        else
                        {
                            resultOperation = false;
                        }
                    }
                }
                // False here means creation, patching, loading for comparison, or the comparison
                // itself did not succeed, and control falls through to the comparison creator.
                if (resultOperation)
                {
                    creater.Dispose();
                    return string.IsNullOrEmpty(_changeSetFile) ? new XmlChangeSetCreatorAtDifference(_oldDocument, _newDocument) : new XmlChangeSetCreatorAtDifference(_oldDocument, _newDocument, _changeSetFile);
                }
            }

            // Also reached when the trial creator's Init fails, for example because an input file
            // is missing.
            creater = string.IsNullOrEmpty(_changeSetFile)
                          ? new XmlChangeSetCreatorByComparison(_oldDocument, _newDocument)
                          : new XmlChangeSetCreatorByComparison(_oldDocument, _newDocument, _changeSetFile);
            return creater;
        }
    }
}
