/*
 * Swaps the Animator's controller in Start for an entry from the animators array, logging an error
 * and leaving the Animator unchanged when that entry is null.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class WaterfallAnimatorSelector : MonoBehaviour
{
    [SerializeField] private RuntimeAnimatorController[] animators;
    private Animator _animatorComponent;

    /// <summary>
    /// Fetched on first access and then cached; RequireComponent keeps an Animator on the object.
    /// </summary>
    public Animator AnimatorComponent
    {
        get 
        {
            if (_animatorComponent == null) 
            {
                _animatorComponent = GetComponent<Animator>();
            }
            return _animatorComponent; 
        }

        private set 
        {
            _animatorComponent = value;
        }
    }

    private void Start()
    {
        // Index 3 requires the array to hold at least four entries.
        RuntimeAnimatorController animator = animators[3];

        if (animator == null) 
        {
            Debug.LogError("Chosen animator is null");
            return;
        }

        AnimatorComponent.runtimeAnimatorController = animator;
    }
}
