/*
 * Integer resource with a maximum, used as the base for health, poise and fury. Every change of
 * the current value passes the private CurrentValue setter, which records PreviousValue and calls
 * NotifyProportionChange; that raises ProportionChanged with the change as a fraction of the
 * maximum, depletion events at zero, and onBecomeFull when the value has just reached the maximum.
 */
using JetBrains.Annotations;
using System;
using UltEvents;
using UnityEngine;

namespace Combat
{
    public abstract class Stat : MonoBehaviour
	{
		public UltEvent onDepleted;
		public UltEvent onReduced;
		public UltEvent onBecomeFull;

		[SerializeField]
		protected bool startWithFull = true;

		[SerializeField]
		protected int maxValue;

		[SerializeField]
		protected int currentValue;
		
		public event Action<float> ProportionChanged;
		public event Action Depleted;
		public event Action Reduced;
		public event Action Restored;

		public void SetMaxAndCurrentValue(int value)
        {
            PreviousValue = currentValue;
            // Both are forced to at least 1, so this never leaves the stat at zero.
            maxValue = Mathf.Max(1, value);
            currentValue = Mathf.Max(1, value);
			NotifyProportionChange();
		}
		
		public int MaxValue
		{
			get => maxValue; 
			set
			{
				if(value == maxValue)
					return;
                if (value < 0)
                    return;
                // Negative values are ignored and 0 becomes 1; the current value is lowered if it
                // now exceeds the maximum.
                maxValue = Mathf.Max(1, value);
				CurrentValue = Mathf.Min(CurrentValue, MaxValue);
				NotifyProportionChange();
			}
		}
		public int CurrentValue
		{
			get => currentValue;
			private set
			{
				// Out-of-range values are ignored rather than clamped, so callers such as Change
				// clamp first.
				if (value > MaxValue)
					return;
                if (value < 0)
                    return;

				// A current value of -1 is reported as a previous value of 0.
				PreviousValue = currentValue == -1 ? 0 : currentValue;
				if(value == currentValue)
					return;
				currentValue = value;
				NotifyProportionChange();
			}
		}
		public float PercentageFull => CurrentValue / (float)MaxValue;
		public int PreviousValue { get; protected set; }

		public bool IsFull => currentValue >= maxValue;

		public void Set(int value)
		{
            if (value > MaxValue)
                return;
            if(value <0)
                return;
			value = Mathf.Clamp(value, 0, MaxValue);
			// The CurrentValue setter below overwrites PreviousValue with the old value, so
			// listeners such as the HP bar still see the change from it.
			PreviousValue = value;
			CurrentValue = value;
		}

		public void SpendAll()
        {
			Spend(CurrentValue);
        }

		[UsedImplicitly]
		public virtual bool Spend(int amount)
		{
            // Spending more than is left fails and changes nothing.
            if (amount > currentValue)
				return false;
			var previousValue = currentValue;
			Change(-amount);
			if (previousValue > 0 && amount > 0)
			{
				Reduced?.Invoke();
				onReduced?.Invoke();
			}
			return true;
		}
		
		public void Reduce(int amount)
		{
			if (amount <= 0)
				return;
			var previousValue = currentValue;
			Change(-amount);
			if (previousValue > 0)
			{
				Reduced?.Invoke();
				onReduced?.Invoke();
			}
		}

        public void RestoreUpTo(int amount)
        {
            // For the Player's Health, restoring is disabled while ArtifactLifeRegen is active;
            // RestoreFromRune skips this check.
            if (name == "Player" && GetType() == typeof(Health) && ArtifactInventory.IsActive<ArtifactLifeRegen>())
                return;
            if (amount <= 0)
                return;
            if (amount > CurrentValue)
            {
                Change(amount - CurrentValue);
			}
        }

		public void Restore(int amount)
		{
            if (name == "Player" && GetType() == typeof(Health) && ArtifactInventory.IsActive<ArtifactLifeRegen>())
                return;
            // Restored is raised even when the amount is zero or negative.
            Restored?.Invoke();
			if(amount <= 0)
				return;
			Change(amount);
		}

		public void RestoreFromRune(int amount)
		{
			Restored?.Invoke();
			if(amount <= 0)
				return;
			Change(amount);
		}
		
		void RestoreOne()
		{
			if(CurrentValue > 0)
				Restore(1);
		}

		public void RestoreDelayed(int amount, float delay)
		{
			// Schedules RestoreOne after the delay, which adds a single point and only if the stat
			// is above zero.
			Invoke(nameof(RestoreOne), delay);
		}

		public virtual void Change(int amount)
		{
			CurrentValue = Mathf.Clamp(CurrentValue + amount, 0, MaxValue);
		}

		public void RestoreFull()
		{
			CurrentValue = MaxValue;
		}

		void NotifyProportionChange()
		{
			// The change is reported as a fraction of the maximum: max 10 going from 7 to 4 sends
			// -0.3.
			ProportionChanged?.Invoke((CurrentValue - PreviousValue) / (float)MaxValue);
			
			if (CurrentValue <= 0)
			{
				Depleted?.Invoke();
				onDepleted.Invoke();
            }
			else if (PreviousValue != CurrentValue && CurrentValue == MaxValue)
            {
				// onBecomeFull is suppressed during the first 0.2 seconds after a level loads.
				if (Time.timeSinceLevelLoad > 0.2f)
				{
					onBecomeFull.Invoke();
                }
            }
		}

        protected virtual void Start()
        {
			if (startWithFull)
				currentValue = MaxValue;
            // Aligns PreviousValue with the starting value so the first change is measured from
            // it.
            PreviousValue = currentValue;
        }

        public static implicit operator int(Stat stat)
        {
            return stat.CurrentValue;
        }
    }
}
