/*
 * Implements CharacterMovement on a 2D rigidbody: velocity setters write Body.velocity directly
 * and forces go through Rigidbody2D.AddForce. Update refreshes collision and the grounded flag,
 * applies any force queued over frames and smooths an average velocity, while FixedUpdate counts
 * down temporary gravity suppression. Animator root motion moves the transform unless
 * nonCharacterMode is set. Dropping through one-way platforms runs as a coroutine that lifts the
 * collision flag for a fixed delay.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zalvavia.Physics {
  public class CharacterMovementNative : CharacterMovement {
    [SerializeField] private Transform groundedPoint;
    [SerializeField] private float     groundedRadius = 1;
    [SerializeField] private bool      nonCharacterMode;

    private const float ONE_WAY_JUMP_OFF_DELAY = 0.2f;
    private float _gravityScaleBeforeDisable;

    /// <summary>
    /// Both report the rigidbody velocity, so force and velocity are the same value here.
    /// </summary>
    public override Vector2 TotalForce    => Body.velocity;
    public override Vector2 TotalVelocity => Body.velocity;
    public override Vector2 AvgVelocity { get; protected set; }
    public override Vector2 AvgVelocity5Frames          { get; protected set; }
    public override int     TicksLeftUntilGravityRestores { get; protected set; }

    public override void MultiplyTotalForce(float multi) {
      Body.velocity *= multi;
    }

    public override float Gravity {
      get => body.gravityScale;
      set => body.gravityScale = value;
    }

    public override void StopForces() {
      Body.velocity = Vector2.zero;
    }

    public override void StopForcesX() {
      Body.velocity = Body.velocity.WithX(0);
    }

    public override void StopForcesY() {
      Body.velocity = Body.velocity.WithY(0);
    }

    public override void AddForce(Vector2 force) {
      // Impulse mode changes velocity at once, while AddForceX and AddForceY below use the default
      // continuous force mode.
      Body.AddForce(force, ForceMode2D.Impulse);
    }

    public override void AddForceX(float force) {
      Body.AddForce(new Vector2(force, 0));
    }

    public override void AddForceY(float force) {
      Body.AddForce(new Vector2(0, force));
    }

    /// <summary>
    ///   For set position, one could call <see cref="Rigidbody2D.MovePosition" />.
    /// </summary>
    public override void SetPosition(Vector2 pos) {
      Body.MovePosition(pos);
    }

    public override void SetControlledMovementY(float y) {
      Body.velocity = body.velocity.WithY(y);
    }

    public override void SetControlledMovementX(float x) {
      Body.velocity = body.velocity.WithX(x);
    }

    public override void SetControlledMovement(Vector2 value) {
      Body.velocity = value;
    }

    public override void SetCharacterPushDir(Vector2 dir) {
      Body.AddForce(dir * characterPushForceBase);
    }

    protected override void Init() {
      base.Init();
      if (nonCharacterMode)
        animator.applyRootMotion = false;
    }

    /// <summary>
    /// Applies the animator's root-motion delta to the transform each frame; non-character objects
    /// have root motion off from Init and are skipped here as well.
    /// </summary>
    void OnAnimatorMove() {
      if (nonCharacterMode) return;
      transform.Translate(animator.deltaPosition);
    }

    void Update() {
      Collision.Update(transform.position);

      // Is grounded
      if (groundedPoint) {
        // Grounded state is tracked only when a grounded point is assigned; otherwise IsGrounded
        // keeps whatever value it had.
        var below = Collision.Below;
        if (below && !IsGrounded)
          IsGrounded = true;
        else if (!below && IsGrounded)
          IsGrounded = false;
      }

      // Counts Update frames, not physics ticks. Example: frames = 3 applies the force on three
      // consecutive frames and invokes the callback right after the third; frames = 0 applies
      // nothing and never calls back.
      if (_framesLeftToAddForce > 0) {
        AddForce(_forceToAddOverTime);
        _framesLeftToAddForce--;
        if (_framesLeftToAddForce <= 0) _overTimeForceEndedCallback?.Invoke();
      }

      // Moves 1/40 of the way toward the current velocity each frame, so a sudden change shows up
      // only gradually.
      AvgVelocity = Vector2.Lerp(AvgVelocity, TotalVelocity, 1f / 40f);
    }

    public override void AddForceOverTicks(Vector2 force, int frames, Action callback = default) {
      _forceToAddOverTime         = force;
      _framesLeftToAddForce       = frames;
      _overTimeForceEndedCallback = callback;
    }

    public override void StopAddingForceOverTicks() {
      _forceToAddOverTime   = Vector2.zero;
      // The pending callback is not invoked when stopping early.
      _framesLeftToAddForce = 0;
    }

    /// <summary>
    /// Gravity is the body's gravity scale here: it is zeroed for the given number of fixed ticks, then the scale in
    /// use before comes back.
    /// </summary>
    public override void DisableGravityForTicks(int minTicks) {
      // The scale is saved only when no suppression is running, so an overlapping call keeps the
      // original value instead of saving zero. Example: scale 3, a call with 10 ticks, then one
      // with 4 while 6 remain: 3 is kept and the countdown restarts at 4.
      if (TicksLeftUntilGravityRestores <= 0) _gravityScaleBeforeDisable = Body.gravityScale;
      Body.gravityScale             = 0;
      TicksLeftUntilGravityRestores = minTicks;
    }

    public override void RestoreDisabledGravity() {
      // Does nothing while movement forces and gravity are locked or when no suppression is
      // pending.
      if (MovementForcesAndGravityLocked || TicksLeftUntilGravityRestores <= 0) return;
      Body.gravityScale             = _gravityScaleBeforeDisable;
      TicksLeftUntilGravityRestores = 0;
    }

    void FixedUpdate() {
      // The saved scale comes back on the tick the countdown reaches zero.
      if (TicksLeftUntilGravityRestores > 0 && --TicksLeftUntilGravityRestores <= 0)
        Body.gravityScale = _gravityScaleBeforeDisable;
    }

    public override void MoveNextPosition(Vector2 translation) {
      Body.MovePosition(Body.position + translation);
    }

    public override void JumpDownFromOneWay() {
      // Only works while grounded; one-way collision is ignored for 0.2 seconds of scaled game
      // time.
      if (IsGrounded) StartCoroutine(DisableOneWayCollision(ONE_WAY_JUMP_OFF_DELAY));
    }

    private IEnumerator DisableOneWayCollision(float duration) {
      Collision.IgnoreOneWay = true;
      yield return new WaitForSeconds(duration);
      Collision.IgnoreOneWay = false;
    }
  }
}
