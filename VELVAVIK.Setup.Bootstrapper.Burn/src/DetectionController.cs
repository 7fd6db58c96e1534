/*
 * Detect gives every detector the same package and feature lists, subscribes to the bootstrapper
 * application's detect events, starts Engine.Detect and waits on an event that the DetectComplete
 * handler sets. Each detect event goes to the detectors through SafeBurnEventMethodExecution, so a
 * throwing detector is recorded instead of reaching the engine. After the wait the handlers are
 * removed and whatever was recorded is thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Runs the engine's detection and hands every detect event to each detector, in the order
    /// the detectors were given.
    /// </summary>
    internal class DetectionController : BurnActionEventHandler
    {
        private readonly BurnContext _context;
        private readonly DetectorBase[] _detectors;
        /// <summary>
        /// Replaced on each Detect call and disposed when the wait ends; DetectComplete sets
        /// whichever instance is current.
        /// </summary>
        private ManualResetEventSlim _wait; // Is signaled, when detection is complete.

        public DetectionController(BurnContext context, DetectorBase[] detectors, ILogger logger)
            : base(logger)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _detectors = detectors ?? throw new ArgumentNullException(nameof(detectors));
        }

        /// <summary>
        /// Blocks until the engine reports DetectComplete. Exceptions of the detectors and a
        /// failed detection are thrown here, on the caller's thread.
        /// </summary>
        public void Detect(List<PackageTemplate> packages, List<FeatureTemplate> features)
        {
            foreach (var detector in _detectors)
            {
                // The lists are shared, not copied, so what the detectors set lands in the
                // caller's templates.
                detector.Packages = packages;
                detector.Features = features;
            }

            // Subscribed before Engine.Detect so no event of this run arrives without a handler.
            AddHandlers();
            using (_wait = new ManualResetEventSlim(false))
            {
                _context.BA.Engine.Detect();
                _wait.Wait();
            }
            // Removed before the exception check, so a later Detect call, which adds them again,
            // does not receive each event twice.
            RemoveHandlers();

            if (OccurredException != null)
            {
                // Either a single exception or an AggregateException of all recorded ones, e.g. a
                // detector failure plus a failing DetectComplete status.
                throw OccurredException;
            }
        }

        private void AddHandlers()
        {
            _context.BA.DetectRelatedBundle += DetectRelatedBundle;
            _context.BA.DetectRelatedMsiPackage += DetectRelatedMsiPackage;
            _context.BA.DetectMsiFeature += DetectMsiFeature;
            _context.BA.DetectPackageComplete += DetectPackageComplete;
            _context.BA.DetectComplete += DetectComplete;
        }

        private void RemoveHandlers()
        {
            _context.BA.DetectRelatedBundle -= DetectRelatedBundle;
            _context.BA.DetectRelatedMsiPackage -= DetectRelatedMsiPackage;
            _context.BA.DetectMsiFeature -= DetectMsiFeature;
            _context.BA.DetectPackageComplete -= DetectPackageComplete;
            _context.BA.DetectComplete -= DetectComplete;
        }

        private void ForEachDetector(Action<DetectorBase> action)
        {
            SafeBurnEventMethodExecution(() =>
            {
                // The whole loop runs inside one protected call, so the first detector that throws
                // ends the loop and the detectors after it miss this event.
                foreach (var detector in _detectors)
                {
                    action(detector);
                }
            });
        }

        private void DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e) => ForEachDetector(d => d.DetectRelatedBundle(e));

        private void DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e) => ForEachDetector(d => d.DetectRelatedMsiPackage(e));

        private void DetectMsiFeature(object sender, DetectMsiFeatureEventArgs e) => ForEachDetector(d => d.DetectMsiFeature(e));

        private void DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e) => ForEachDetector(d => d.DetectPackageComplete(e));

        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Recorded before the signal, so Detect sees it once Wait returns.
            if (!BurnResult.Succeeded(e.Status))
            {
                SetOrAddOccurredException(new BurnStatusNegativeException(e.Status));
            }
            _wait.Set();
        }
    }
}
