/*
 * Each physics step, sets the player's TouchingWall, NearWall and NearbyWallPos from two raycasts.
 * The ray along the facing direction reaches 14, and the ray behind reaches 10; the behind ray is
 * cast only when the front one misses. A hit within 10 means touching, and any hit means near.
 * When nothing qualifies, each flag is cleared only after 0.1 s without a valid reading.
 */
using UnityEngine;

public class WallClingDetector : MonoBehaviour
{
	/// <summary>
	/// Read once in Awake, so a later change to LevelManager.Player is not picked up.
	/// </summary>
	private Fjor _player;

	private float _lastValidTimeTouch;

	private float _lastValidTimeNearby;

	private const float _leeway = 0.1f;
	
	const float wallJumpableDistance = 14f;
	
	const float wallClimbableDistance = 10f;
	
	private void Awake()
	{
		_player = LevelManager.Player;
	}

	private void FixedUpdate()
	{
		float time = Time.time;
		RaycastHit2D raycastHit2D = WallJumpableRaycast();
		RaycastHit2D wallGrabable = default(RaycastHit2D);
		if (!raycastHit2D)
		{
			wallGrabable = WallGrabable();
		}
		if (raycastHit2D)
		{
			// A forward hit between 10 and 14 leaves TouchingWall unchanged until the leeway
			// passes, then clears it, while still marking the wall as near.
			if (raycastHit2D.distance <= wallClimbableDistance)
			{
				_player.TouchingWall = true;
				_lastValidTimeTouch = time;
			}
			else if (LeewayPassedTouch())
			{
				_player.TouchingWall = false;
			}
			_lastValidTimeNearby = time;
			_player.NearbyWallPos = raycastHit2D.point;
			_player.NearWall = true;
		}		
		else if(wallGrabable)
		{
			if (wallGrabable.distance <= wallClimbableDistance)
			{
				_player.TouchingWall = true;
				_lastValidTimeTouch = time;
			}
			else if (LeewayPassedTouch())
			{
				_player.TouchingWall = false;
			}
			_lastValidTimeNearby = time;
			_player.NearbyWallPos = wallGrabable.point;
			_player.NearWall = true;
		}
		else
		{
			if (LeewayPassedTouch())
			{
				_player.TouchingWall = false;
			}
			if (LeewayPassedNearby())
			{
				_player.NearWall = false;
			}
		}

		// Both rays start from Center offset by -wallClimbableDistance on Y through PlusY, not
		// from Center itself.
		RaycastHit2D WallJumpableRaycast() =>
		    Physics2DUtility.RaycastForDefault
			(_player.Center.position.PlusY(-wallClimbableDistance),
			 _player.Flippable.FacingVector, 
			 wallJumpableDistance);

		RaycastHit2D WallGrabable() => 
		    Physics2DUtility.RaycastForDefault(
			_player.Center.position.PlusY(-wallClimbableDistance),
			-_player.Flippable.FacingVector, 
			wallClimbableDistance);

		// The comparison is strict. With the last valid touch at 3.00, the flag holds at 3.08 and
		// clears at 3.12, because 3.10 < 3.12.
		bool LeewayPassedTouch() => _lastValidTimeTouch + _leeway < time;

		bool LeewayPassedNearby() => _lastValidTimeNearby + _leeway < time;
	}
}
