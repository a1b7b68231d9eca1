/*
 * Drives a guarded enumerate-and-clear cycle for plug-in modules and leaves the actual work to
 * overridable hooks. Enumerate and Clear both try to take the inherited DEFAULT_OP_LOCK without
 * waiting, and they return silently if another thread holds it. Enumerate clears first, then calls
 * the started, enumerate and completed hooks in that order. The async variants run the same
 * methods on the thread pool.
 */
namespace Manager.Modules
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using System.Threading;

    using IntegrationLib;
    using SharedLib;

    [PartNotDiscoverable]
    public abstract class PlugableInitEnumerator : PlugableModuleBase, IInitEnumerator
    {
        bool hasEnumerated;
        bool isEnumerating;

        public bool HasEnumerated {
            get => this.hasEnumerated;
            protected set => this.hasEnumerated = value;
        }

        public bool IsEnumerating {
            get => this.isEnumerating;
            protected set {
                // OnEnumeratingChanged fires only when the value actually changes.
                if (!object.Equals(value, this.isEnumerating)) {
                    this.isEnumerating = value;
                    this.OnEnumeratingChanged(value);
                }
            }
        }

        public virtual Task EnumerateAsync() =>
            this.EnumerateAsync(default(CancellationToken));

        /// <summary>
        /// Runs Enumerate on a thread pool thread; if the lock is busy, the returned task completes
        /// without enumerating.
        /// </summary>
        public virtual Task EnumerateAsync(CancellationToken ct) =>
            Task.Run(() => { this.Enumerate(); });

        public Task ClearAsync() =>
            this.ClearAsync(default(CancellationToken));

        public Task ClearAsync(CancellationToken ct) => Task.Run(() => { this.Clear(); });

        public void Enumerate()
        {
            // If the lock is busy, the call does nothing. Monitor lets the same thread re-enter,
            // which is why the Clear call below succeeds while this lock is held.
            if (Monitor.TryEnter(this.DEFAULT_OP_LOCK)) {
                try {
                    this.IsEnumerating = true;
                    this.Clear();
                    this.OnEnumerationStarted();
                    this.OnEnumerate();
                    this.OnEnumerationCompleted();
                    // Set only after every hook completes; if an exception occurs it stays false,
                    // because Clear has already reset it, and IsEnumerating is still reset in
                    // finally.
                    this.HasEnumerated = true;
                } catch {
                    throw;
                } finally {
                    this.IsEnumerating = false;
                    Monitor.Exit(this.DEFAULT_OP_LOCK);
                }
            }
        }

        public void Clear()
        {
            if (Monitor.TryEnter(this.DEFAULT_OP_LOCK)) {
                try {
                    this.OnEnumerationClear();
                } catch {
                    throw;
                } finally {
                    // Reset even when OnEnumerationClear throws.
                    this.HasEnumerated = false;
                    Monitor.Exit(this.DEFAULT_OP_LOCK);
                }
            }
        }

        protected virtual void OnEnumerate()
        {
        }

        protected virtual void OnEnumerationClear()
        {
        }

        protected virtual void OnEnumerationStarted()
        {
        }

        protected virtual void OnEnumerationCompleted()
        {
        }

        protected virtual void OnEnumeratingChanged(bool isEnmerating)
        {
        }
    }
}
