using System;
using System.Collections.Generic;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
  /// <summary>
  /// Kept in insertion order, so GetEffect returns the earliest added match.
  /// </summary>
  public class StatusEffectCollection<T> where T : StatusEffect
  {
    public event Action<T> EffectRemoved;

    private readonly List<T> effects = new List<T>();

    /// <summary>
    /// Get the first effect that matches the specified type and optional custom matcher
    /// </summary>
    /// <param name="matcher">Matcher function to determine matched or not. Use default if not specified.</param>
    public TEffect GetEffect<TEffect>(PlayerStatusEffectController.EffectMatchHandler matcher = null) where TEffect : StatusEffect
    {
      foreach (var effect in effects)
      {
        if (effect is TEffect && (matcher == null || matcher(effect)))
        {
          return effect as TEffect;
        }
      }
      return null;
    }

    /// <summary>
    /// Get the list of effects that match the specified type and optional custom matcher
    /// </summary>
    /// <param name="matcher">Matcher function to determine matched or not. Use default if not specified.</param>
    public List<TEffect> GetEffects<TEffect>(PlayerStatusEffectController.EffectMatchHandler matcher = null) where TEffect : StatusEffect
    {
      var result = new List<TEffect>();
      foreach (var effect in effects)
      {
        if (effect is TEffect && (matcher == null || matcher(effect)))
        {
          result.Add(effect as TEffect);
        }
      }
      return result;
    }

    public void Add(T item)
    {
      effects.Add(item);
      OnAdded(item);
    }

    public void Remove(T item)
    {
      effects.Remove(item);
      // OnRemoved and its event fire even if the item was not in the list.
      OnRemoved(item);
    }

    public void RemoveAt(int index)
    {
      var effect = effects[index];
      effects.RemoveAt(index);
      OnRemoved(effect);
    }

    public void RemoveByClass(Type type)
    {
      RemoveByCustomLogic(effect => effect.GetType() == type, "Class");
    }

    public void RemoveByCustomLogic(PlayerStatusEffectController.EffectMatchHandler matcher, string removalReason)
    {
      // Iterates backwards so RemoveAt does not shift entries that have not been visited yet.
      for (int i = effects.Count - 1; i >= 0; --i)
      {
        var effect = effects[i];
        if (matcher(effect))
        {
          RemoveAt(i);
        }
      }
    }

    public void Update(FP deltaTime)
    {
      for (int i = effects.Count - 1; i >= 0; --i)
      {
        var effect = effects[i];
        // Every effect is updated before its expiry check, including on the frame it expires.
        effect.Update(deltaTime);
        if (effect.IsDurationExpired())
        {
          RemoveAt(i);
        }
      }
    }

    public void OnAttack()
    {
      // Handlers must not add or remove effects, because changing the list during foreach throws.
      foreach (var effect in effects)
      {
        effect.OnAttack();
      }
    }

    protected virtual void OnAdded(T item)
    {
    }

    protected virtual void OnRemoved(T item)
    {
      // Listeners are notified before the effect's own OnRemoved runs.
      EffectRemoved?.Invoke(item);
      item.OnRemoved();
    }
  }
}
