/*
 * Advances one creature by one time step, deltaT, and charges the time it spent through UseTime at
 * the end. Proceed runs a fixed sequence of stages. A dead creature only settles its ragdoll.
 * Incapacitating effects clear all input, attacks start or run their timer, jump requests are
 * accepted or refused, and gravity and movement are applied. The player is moved through its
 * CharacterController, while other creatures are moved through Dungeon.TryMoveCreatureAt probes
 * with fallbacks. Proceed then picks an animation and turns the body. The aiming methods below
 * pose the creature in a paused circular clip at a given angle and set zapping, which keeps
 * Proceed's animation stage from overriding the pose until the matching Clear method resets it.
 */
using UnityEngine;

public partial class Creature : MonoBehaviour, SimpleIndexable {

/// <summary>
/// Sums into usedTime only the time actually spent (incapacitated, attacking or moving), then
/// passes it to UseTime. A creature with hp at or below zero only settles its ragdoll and charges
/// no time.
/// </summary>
public virtual void Proceed(float deltaT) {
    if (hp <= 0) {
        attacking = false;
        control = Vector2.zero;
        SettleRagdoll();
        return;
    }
    var usedTime = 0f;
    var obstructed = false;
    // Clearing every control here means no later stage can start an attack, a jump or a move this
    // step. Full deltaT is charged, except for the player while a UI mode is open.
    if (paralysis.On() || frozen.On() || sleep.On()) {
        if (this != Player.creature || UI.mode == UIMode.None) usedTime += deltaT;
        control = Vector2.zero;
        controlJump = false;
        controlAttackNow = false;
        controlAttackReady = false;
    }
    if (!attacking) {
        if (!jumpInProgress && propel <= 0) {
            // A held "ready" attack fires only when no direction is pressed, while
            // controlAttackNow fires regardless. If DoAttack leaves hp at zero or below, the rest
            // of the step is skipped.
            if (controlAttackNow || controlAttackReady && control == Vector2.zero) {
                Log("Attack");
                DoAttack();
                if (hp <= 0) return;
            }
        } else if (logger != null) Log("jumpInProgress = " + jumpInProgress);
        // controlAttackNow is a one-shot request, so it is dropped even when a jump or propel
        // blocked the attack.
        controlAttackNow = false;
    } else {
        // While attacking, movement input is discarded and the body turns toward the target at
        // rotateSpeed degrees per second. faceDirectionTarget is cleared so the facing stage at
        // the end does not pull it back toward the movement direction.
        control = Vector2.zero;
        if (attackTarget) {
            var dir = attackTarget.transform.position - transform.position;
            dir.y = 0;
            faceDirection = Vector3.RotateTowards(faceDirection, dir, rotateSpeed * Mathf.Deg2Rad * deltaT, 1000f);
            faceDirectionTarget = Vector3.zero;
        }
    }
			
    if (controlJump) {
        // A creature carrying any burden cannot jump unless its jumping effect is on. For the
        // player the refusal is shown and any running action is interrupted.
        if (burden.Total() > 0 && jumping.Off()) {
            if (this == Player.creature) {
                UI.DoQuickMessage("You cannot jump with your heavy load.");
                Player.Interrupt();
            }
        } else {
            lastJumpButtonTime = Time.time;
            // Backdating lastGroundedTime by more than groundedTimeout makes the grounded window
            // look already expired once the jump is requested.
            lastGroundedTime = Time.time - 100 - groundedTimeout;
        }
        controlJump = false;
    }

    UpdateSmoothedMovementDirection(deltaT);
			
    // Attacking

    if (attacking) {
        // The hit lands only in the step where attackTimeRemaining crosses attackTimePoint. For
        // example, with remaining 0.5, point 0.3 and deltaT 0.25, 0.5 >= 0.3 and 0.25 < 0.3, so
        // the hit fires. On the next step 0.25 fails the first test, so it does not repeat. If
        // currentRoom is null after the hit, the step stops.
        if (attackTimeRemaining >= attackTimePoint && attackTimeRemaining - deltaT < attackTimePoint && attackTarget) {
            attackTarget.BeAttacked(attack, this, attackItem, attackLauncher);
            if (currentRoom == null) return;
        }
        attackTimeRemaining -= deltaT;
        if (attackTimeRemaining <= 0) {
            attacking = false;
            controlAttackNow = false;
            // Only the part of deltaT the attack needed is charged. Remaining 0.1 with deltaT 0.25
            // becomes -0.15, so usedTime gains 0.25 - 0.15 = 0.1.
            usedTime += deltaT + attackTimeRemaining;
            attackTimeRemaining = 0;
        } else usedTime += deltaT;
    }
			
    // Take care of standard grounded movement
    if (mount) {
        // ridden
    } else {
        // ApplyJumping runs only for the player. The vertical term is scaled by the speed
        // multiplier except while in the Jumping state, and z is zeroed here and set by the depth
        // constraint below.
        ApplyGravity(deltaT);
        if (this == Player.creature) ApplyJumping();

        // Calculate actual motion
        var movement = moveDirection * moveSpeed * IntrinsicSpeedMultiplier() +
            new Vector3(
                0,
                verticalSpeed *
                    (_characterState != CharacterState.Jumping ? IntrinsicSpeedMultiplier() : 1),
                0) + inAirVelocity;
        movement *= deltaT;
        movement.z = 0;

        // z constraint
        var targetZ = fixedZ;
        // Tame or peaceful creatures aim for a depth two thirds of the way from the player's
        // fixedZ toward a limit: minCreatureZ for thin creatures, otherwise maxCreatureZ or the
        // passage variant. With a player z of 0.3 and a limit of 0.9, (0.3 + 1.8) / 3 = 0.7.
        if (climbZone) targetZ = fixedZ + climbZOffset;
        else if (tame.On() || peace.On()) {
            if (monsterType.zSize < 0.4f) targetZ = (Player.creature.fixedZ + minCreatureZ * 2) / 3;
            else targetZ = (Player.creature.fixedZ + (!currentRoom.isPassage ? maxCreatureZ : maxCreatureZPassage) * 2) / 3;
        }
        // A bare location target (no item or creature) within 3 units overrides the lane so the
        // creature lines up with its depth.
        if (targetLocation != Vector3.zero && !targetItem && !targetCreature && DistanceTo(targetLocation) < 3f) targetZ = targetLocation.z;
        // Depth moves toward targetZ by at most zSpeed * deltaT per step, with a 0.01 dead zone.
        // For example, z 1.0, target 0.5, zSpeed 2 and deltaT 0.1 give Max(-0.5, -0.2) = -0.2.
        if (transform.position.z > targetZ + 0.01f) movement.z = Mathf.Max(targetZ - transform.position.z, -monsterType.zSpeed * deltaT);
        else if (transform.position.z < targetZ - 0.01f) movement.z = Mathf.Min(targetZ - transform.position.z, monsterType.zSpeed * deltaT);

        obstructed = false;
        if (movement != Vector3.zero) {
            standingOnObject = null;
            // timeToMove starts at full deltaT and is zeroed wherever the creature fails to move,
            // so blocked creatures charge no movement time.
            var timeToMove = deltaT;
            if (Stuck()) {
                GiveStuckMessage(true);
                if (IsPlayer()) Player.Interrupt();
            } else {
                var step = transform.position + movement;
                if (this == Player.creature) {
                    var oldPos = transform.position;
                    hitNormal = Vector3.zero;
                    // Collision flags from the controller drive the bump, landing and ceiling
                    // handling that follows.
                    collisionFlags = controller.Move(movement);
                    if ((collisionFlags & CollisionFlags.Sides) != 0) {
                        moveSpeed = 0;
                        Player.DoBumped();
                    }
                    if ((collisionFlags & CollisionFlags.Below) != 0) {
                        if (verticalSpeed < 0) {
                            if (verticalSpeed < -15) {
                                // Fall damage applies only when landing faster than 15 downward
                                // and without the jumping effect. A speed of -24 costs
                                // FloorToInt(4) = 4 HP, and the sound volume grows with the square
                                // of the speed.
                                if (jumping.Off()) LoseHP(Mathf.FloorToInt(-verticalSpeed / 6), "falling");
                                Sound.hitGround.Play(transform.position, verticalSpeed * verticalSpeed * 0.01f, 0.2f);
                            }
                            verticalSpeed = 0;
                        }
                        if (climbZoneBottom && control.y < 0 && control.x == 0) Player.Interrupt(); // player pressing down while at bottom of climb zone
                    }
                    if (verticalSpeed > 0 && (collisionFlags & CollisionFlags.Above) != 0) verticalSpeed = 0;
                    // The player's depth is snapped exactly to targetZ after the move instead of
                    // easing toward it.
                    if (!Mathf.Approximately(transform.position.z, targetZ)) {
                        var pos = transform.position;
                        pos.z = targetZ;
                        transform.position = pos;
                    }
                    // hitNormal is cleared before Move, so only a normal recorded during this move
                    // counts. A surface with y of 0.9 or less is treated as steep: the player is
                    // pushed off along its horizontal part by half the step length, and all speed
                    // stops.
                    if (hitNormal != Vector3.zero && (hitNormal.y <= 0.9f)) {
                        controller.Move(new Vector3(hitNormal.x, 0, hitNormal.z) * movement.magnitude * 0.5f);
                        moveSpeed = 0;
                        verticalSpeed = 0;
                        var pos = transform.position;
                        pos.z = targetZ;
                        transform.position = pos;
                    }
					
                    // If the position did not change, no movement time is charged.
                    if (oldPos == transform.position) timeToMove = 0;

                    var newRoom = Dungeon.instance.RoomAt(transform.position);
                    // A null room at the new position is ignored and the old room is kept. On a
                    // real change the old room is exited before the new one is entered, and a
                    // section change is signalled only when the two rooms differ in section.
                    if (newRoom != currentRoom && newRoom) {
                        var sameSection = MapLayer.SameSection(newRoom, currentRoom);
                        if (currentRoom) currentRoom.PlayerExit();
                        var prevRoom = currentRoom;
                        currentRoom = newRoom;
                        if (currentRoom) {
                            currentRoom.PlayerEnter();
                            Player.OnRoomChange(prevRoom, currentRoom);
                        }
                        if (!sameSection) Player.OnChangeSection();
                    }
                    currentRoom.UpdateClimbZoneInfo(this);
                } else {
                    // For other creatures, a blocked diagonal move is retried as x only, then y
                    // only, then y without depth. It counts as obstructed only if all of these
                    // fail. Where several probes fail, a result naming a blocking creature is
                    // preferred.
                    var obsInfo = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                    if (obsInfo.hit) {
                        if (movement.x != 0 && movement.y != 0) {
                            // try x
                            step = transform.position + new Vector3(movement.x, 0, movement.z);
                            obsInfo = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                            if (obsInfo.hit) {
                                // try y
                                step = transform.position + new Vector3(0, movement.y, movement.z);
                                var tryY = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                                if (tryY.hit) {
                                    if (tryY.creature && !obsInfo.creature) obsInfo = tryY;
                                    
                                    // try y without z
                                    step = transform.position + new Vector3(0, movement.y, 0);
                                    var tryYNoZ = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                                    if (tryYNoZ.hit) {
                                        if (tryYNoZ.creature && !obsInfo.creature) obsInfo = tryYNoZ;
                                        
                                        obstructed = true;
                                    }
                                }
                            } else {
                                // free to move in x only =>
                                // prevent stuck falling by clearing verticalSpeed
                                if (verticalSpeed <= 0 && jumpInProgress) {
                                    // Falling is ended here so a creature pressed against
                                    // something below cannot stay stuck in a jump.
                                    jumpInProgress = false;
                                    _characterState = CharacterState.Idle;
                                }
                                verticalSpeed = 0;
                                movement.y = 0;
                            }
                        } else if (movement.z != 0) {
                            // A blocked move that includes depth is retried without depth. If that
                            // also fails, or the move was depth only, depth alone is tried, and
                            // success there clears the obstruction.
                            if (movement.x != 0 || movement.y != 0) {
                                step = transform.position + new Vector3(movement.x, movement.y, 0);
                                var tryXY = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                                if (tryXY.hit) {
                                    if (tryXY.creature && !obsInfo.creature) obsInfo = tryXY;
                                    obstructed = true;
                                }
                            }
                            if (movement.x == 0 && movement.y == 0 || obstructed) {
                                step = transform.position + new Vector3(0, 0, movement.z);
                                var tryZ = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                                if (tryZ.hit) {
                                    if (tryZ.creature && !obsInfo.creature) obsInfo = tryZ;
                                    obstructed = true;
                                } else obstructed = false;
                            }
                        } else obstructed = true; // neither diagonal nor moving in z
                        // When blocked by terrain (not a creature) while moving sideways or
                        // upward, small sideways x offsets are probed both ways, up to the gap
                        // between xSize and zSize plus about 0.15. Any free probe clears the
                        // obstruction.
                        if (obstructed && !obsInfo.creature) {
                            if (movement.x != 0 || movement.y > 0) {
                                var overlap = Mathf.Abs(monsterType.xSize - monsterType.zSize);
                                if (overlap > 0) {
                                    flee.Set(false); // can get through if try other direction first
                                    // An overlap of 0.3 probes offsets of 0.05, 0.15, 0.25, 0.35 and
                                    // 0.45.
                                    for (float offset = 0.05f; offset < overlap + 0.151f; offset += 0.1f) {
                                        step = transform.position + new Vector3(offset, 0, 0);
                                        var probe = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                                        if (!probe.hit) {
                                            obstructed = false;
                                            break;
                                        }
                                        step = transform.position + new Vector3(-offset, 0, 0);
                                        probe = Dungeon.instance.TryMoveCreatureAt(transform.position, step, this);
                                        if (!probe.hit) {
                                            obstructed = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (obstructed) {
                        // tame creature might be able to reach another target creature
                        if (movement.x != 0 || movement.y > 0) {
                            targetItem = null;
                            if (tame.On() && targetCreature && targetCreature != obsInfo.creature) {
                                if (Dungeon.instance.debugCreatureTargeting) Debug.Log(LabelThe() + " can't get to " + targetCreature.LabelThe() + " because " + obsInfo + ", so gives up.");
                                targetCreature = null;
                            }
                        }
                        if (obsInfo.creature) {
                            // A walking blocker is pushed around if possible. If not, a wild
                            // creature blocked by a tame one turns to fight it, movement stops,
                            // and lastGroundedTime is set half a second ahead.
                            if (obsInfo.creature.walkSpeed > 0) {
                                if (!PushAround(obsInfo.creature, deltaT)) {
                                    // can't get around
                                    if (obsInfo.creature.tame.On() && tame.Off()) {
                                        if (Dungeon.instance.debugCreatureTargeting) Debug.Log(LabelThe() + " can't get around " + obsInfo.creature.LabelThe() + ", so fights.");
                                        targetCreature = obsInfo.creature;
                                    }
                                    timeToMove = 0;
                                    if (verticalSpeed <= 0) jumpInProgress = false;
                                    verticalSpeed = 0;
                                    _characterState = CharacterState.Idle;
                                    lastGroundedTime = Time.time + 0.5f;
                                    if (movement.x != 0 || movement.y > 0) flee.Set(false); // can get through if try other direction first
                                }
                            } else if (canJump && jumping.Off() && movement.x != 0 && movement.y > -2) {
                                lastJumpButtonTime = Time.time;
                                lastGroundedTime = Time.time - 100 - groundedTimeout;
                                Jump();
                            } else {
                                timeToMove = 0;
                                _characterState = CharacterState.Idle;
                            }
                        } else {
                            timeToMove = 0;
                            if (verticalSpeed <= 0) jumpInProgress = false;
                            verticalSpeed = 0;
                            _characterState = CharacterState.Idle;
                            lastGroundedTime = Time.time + 0.5f;
                            if (movement.x != 0 || movement.y > 0) flee.Set(false); // can get through if try other direction first
                        }
                    } else {
                        // After a free move, a special wall at the new x is told about the
                        // creature, otherwise the wall trigger state resets to -1. A visible
                        // hostile moving interrupts the resting player.
                        var wall = currentRoom.SpecialWallsAt(transform.position.x);
                        if (wall) wall.OnMonsterMoving(this);
                        else specialWallTriggerState = -1;

                        currentRoom.UpdateClimbZoneInfo(this);
                        if (Player.IsResting() && OnScreen() && tame.Off() && peace.Off()) Player.Interrupt();
                    }
                }
            }
            usedTime += timeToMove;
        } else if (Stuck()) {
            // Not moving but stuck still gives the stuck message, with false instead of the true
            // passed when movement was attempted.
            GiveStuckMessage(false);
            if (IsPlayer()) Player.Interrupt();
        }
    }
			
    // reflect movement with animation
    if (!speciallyAnimated && IsAlive()) {
        // The animation stage is skipped while zapping (held by the aiming methods below) or while
        // stuck to something. Clips are chosen in priority order: sleep, paralysis or frozen,
        // attack, idle, jump, walk, climb.
        if (_animation && !zapping && !stuckTo) {
            if (sleep.On()) {
                // A sleeping creature that is also paralysed or frozen holds its sleep pose at
                // speed 0.
                _animation[SleepAnim()].speed = paralysis.On() || frozen.On() ? 0 : sleepAnimSpeed;
                _animation.CrossFade(SleepAnim(), 0.2f);
            } else if (paralysis.On() || frozen.On()) {
                _animation[paralysisAnim].speed = 0;
                _animation.CrossFade(paralysisAnim, 0.1f);
            } else if (attacking || controlAttackReady && control == Vector2.zero) {
                // A normalizedTime above 1 means the attack clip has finished a full pass, so an
                // idle or fly clip takes over.
                if (!string.IsNullOrEmpty(currentAttackAnim) && _animation.IsPlaying(currentAttackAnim) && !(_animation[currentAttackAnim].normalizedTime > 1)) {
                    // just continue attack anim
                    _animation[currentAttackAnim].speed = attackAnimationSpeed;
                } else if (levitation.On()) {
                    _animation[flyAnim].speed = flyAnimationSpeed;
                    _animation.CrossFade(flyAnim);
                } else {
                    _animation[IdleAnim()].speed = idleAnimationSpeed;
                    _animation.CrossFade(IdleAnim());
                }
            } else if (obstructed && _characterState != CharacterState.Climbing || _characterState == CharacterState.Idle) {
                if (levitation.On()) {
                    _animation[flyAnim].speed = flyAnimationSpeed;
                    _animation.CrossFade(flyAnim);
                } else {
                    _animation[IdleAnim()].speed = idleAnimationSpeed;
                    _animation.CrossFade(IdleAnim());
                }
            } else if (_characterState == CharacterState.Jumping) {
                const float rangeToFade = 2.5f;
                // The jump clip plays while rising faster than 2.5. The land clip plays between -5
                // and -2. Otherwise the fall clip plays backwards at negative speed.
                if (verticalSpeed > rangeToFade) {
                    _animation[jumpAnim].speed = jumpAnimationSpeed;
                    _animation.CrossFade(jumpAnim);
                } else if (verticalSpeed < -2 && verticalSpeed > -5) {
                    _animation[landAnim].speed = landAnimationSpeed;
                    _animation.CrossFade(landAnim);
                } else {
                    _animation[fallAnim].speed = -landAnimationSpeed;
                    _animation.CrossFade(fallAnim);
                }
            } else if (_characterState == CharacterState.Walking) {
                if (gravity < 1) {
                    // Walk-style clips scale with moveSpeed, but drop to speed 0 when no time was
                    // used this step, so a blocked creature does not walk in place. Creatures with
                    // gravity below 1 use the fly clip.
                    _animation[flyAnim].speed = (usedTime > 0 ? moveSpeed : 0) * walkAnimationSpeed * IntrinsicSpeedMultiplier();
                    _animation.CrossFade(flyAnim);
                } else if (levitation.On()) {
                    _animation[jumpAnim].speed = (usedTime > 0 ? moveSpeed : 0) * walkAnimationSpeed * IntrinsicSpeedMultiplier();
                    _animation.CrossFade(jumpAnim);
                } else {
                    _animation[walkAnim].speed = (usedTime > 0 ? moveSpeed : 0) * walkAnimationSpeed * IntrinsicSpeedMultiplier();
                    _animation.CrossFade(walkAnim, 0.18f);
                }
            } else if (_characterState == CharacterState.Climbing) {
                // climbDir 0 means crossing the ladder sideways, which can use the walk clip
                // instead of a climb clip.
                if (climbDir == 0 && walkAnimationForLadderCrossing) {
                    _animation[walkAnim].speed = (usedTime > 0 ? moveSpeed : 0) * walkAnimationSpeed * IntrinsicSpeedMultiplier();
                    _animation.CrossFade(walkAnim);
                } else if (climbDir < 0) {
                    _animation[climbDownAnim].speed = usedTime > 0 ? moveSpeed * climbAnimationSpeed * IntrinsicSpeedMultiplier() : 0;
                    _animation.CrossFade(climbDownAnim);
                } else {
                    _animation[climbUpAnim].speed = usedTime > 0 ? moveSpeed * climbAnimationSpeed * IntrinsicSpeedMultiplier() : 0;
                    _animation.CrossFade(climbUpAnim);
                }
            }
			
            if (sweep) {
                // The sweep effect follows attack progress t. Under VertexLit, the tint alpha
                // rises to 0.25 at t = 0.5 and falls back to 0. Otherwise _AlphaAdd = 1 - 6t, so t
                // = 0.1 gives 0.4. Once the clip stops, the sweep is hidden and the reference
                // dropped, so later steps skip this block.
                if (!string.IsNullOrEmpty(currentAttackAnim) && _animation.IsPlaying(currentAttackAnim) && !controlAttackReady) {
                    sweep.SetActive(true);
                    var t = _animation[currentAttackAnim].normalizedTime;
                    if (Camera.main.actualRenderingPath == RenderingPath.VertexLit)
                        sweepMaterial.SetColor("_TintColor", t >= 0.5f ? Color.Lerp(new Color(1, 1, 1, 0.25f), new Color(0, 0, 0, 0), t * 2 - 1) :
                            Color.Lerp(new Color(0, 0, 0, 0), new Color(1, 1, 1, 0.25f), t * 2));
                    else
                        sweepMaterial.SetFloat("_AlphaAdd", t * -6 + 1);
                } else {
                    sweep.SetActive(false);
                    sweep = null;
                }
            }
        }
        // Facing eases toward faceDirectionTarget at a quarter of rotateSpeed. A y component tilts
        // the animation's parent by -50 degrees per unit, and only the flat part turns the body.
        // The position is saved and restored so turning never moves the creature.
        if (!mount) {
            // Rotate body in direction of movement
            var oldPos = transform.position;
            if (faceDirectionTarget != Vector3.zero) 
                faceDirection = Vector3.RotateTowards(faceDirection, faceDirectionTarget, rotateSpeed * .25f * Mathf.Deg2Rad * deltaT, 1000f);
            if (faceDirection.y != 0) {
                var direction = faceDirection;
                if (_animation) _animation.transform.parent.localRotation = Quaternion.Euler(direction.y * -50, 0, 0);
                direction.y = 0;
                if (direction != Vector3.zero) transform.localRotation = Quaternion.LookRotation(direction);
            } else if (faceDirection != Vector3.zero) {
                var rotation = Quaternion.LookRotation(faceDirection);
                if (transform.localRotation != rotation) transform.localRotation = rotation; // don't set every frame, since Unity forces recalculation of renderer bounds
            }
            if (transform.position != oldPos) transform.position = oldPos;
        }
    }
			
    // Grounded or climbing creatures lose their in-air velocity. A jump ends once the creature is
    // no longer rising.
    if (IsGrounded() || _characterState == CharacterState.Climbing) {
        if (IsGrounded()) lastGroundedTime = Time.time;
        inAirVelocity = Vector3.zero;
        if (jumpInProgress || _characterState == CharacterState.Jumping) if (verticalSpeed <= 0) {
                jumpInProgress = false;
                verticalSpeed = 0;
            }
    }
			
    // A resting creature that did nothing else is still charged the full step.
    if (usedTime == 0 && controlRest) usedTime = deltaT;
    UseTime(usedTime);
}

/// <summary>
/// The clip name is relative to the first wand slot: the first wand plays "zapself", the second
/// "zapself2".
/// </summary>
public virtual void SetZapSelf(int equipmentIndex) {
    zapping = true;
    var i = equipmentIndex - FirstEquipmentSlotIndex(ItemCategory.Wand) + 1;
    _animation.CrossFade("zapself" + (i == 1 ? string.Empty : i.ToString()));
}

/// <summary>
/// The circular clip is paused and used as a pose table. The angle is wrapped into 0 to 360 and
/// becomes normalizedTime angle / 360, and Sample applies the pose immediately.
/// </summary>
public virtual void SetZapAngle(float angle, int equipmentIndex) {
    zapping = true;

    var i = equipmentIndex - FirstEquipmentSlotIndex(ItemCategory.Wand) + 1;
    _animation.CrossFade("zapcircle" + (i == 1 ? string.Empty : i.ToString()));
    _animation["zapcircle" + (i == 1 ? string.Empty : i.ToString())].speed = 0; // pause at current zap angle point

    while (angle < 0) angle += 360;
    while (angle > 360) angle -= 360;

    // The body turns one frame's worth toward the current x movement direction, or +x when not
    // moving sideways. This must come before the mirror check below, which reads the updated
    // facing.
    faceDirection = Vector3.RotateTowards(faceDirection, new Vector3(moveDirection.x != 0 ? moveDirection.x : 1, 0, 0), rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000f);
    // Facing left mirrors the angle, so 90 becomes 270.
    if (faceDirection.x < 0) angle = 360 - angle;

    _animation["zapcircle" + (i == 1 ? string.Empty : i.ToString())].normalizedTime = angle / 360f;

    _animation.Sample();
}

/// <summary>
/// Resetting zapping lets Proceed choose animations again on its next step.
/// </summary>
public virtual void ClearZapAngle(int equipmentIndex) {
    zapping = false;
}

/// <summary>
/// Facing is updated even when the creature has no bow clip. The weapon's own animation is put into
/// "ready" alongside the body pose.
/// </summary>
public virtual void SetBowAngle(float angle, int equipmentIndex) {
    zapping = true;

    faceDirection = Vector3.RotateTowards(faceDirection, new Vector3(moveDirection.x != 0 ? moveDirection.x : 1, 0, 0), rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000f);

    if (string.IsNullOrEmpty(bowCircleAnim)) return;

    _animation.CrossFade(bowCircleAnim);
    var weapon = equipmentSlots[equipmentIndex] as Weapon;
    if (weapon.anim) weapon.anim.CrossFade("ready");
    _animation[bowCircleAnim].speed = 0; // pause at current zap angle point

    while (angle < 0) angle += 360;
    while (angle > 360) angle -= 360;

    if (faceDirection.x < 0) angle = 360 - angle;

    _animation[bowCircleAnim].normalizedTime = angle / 360f;

    _animation.Sample();
}

/// <summary>
/// Besides releasing the pose, the weapon's animation is returned to idleAnim.
/// </summary>
public virtual void ClearBowAngle(int equipmentIndex) {
    zapping = false;

    var weapon = equipmentSlots[equipmentIndex] as Weapon;
    if (weapon.anim) weapon.anim.CrossFade(idleAnim);
}

/// <summary>
/// zapping is set even when zapSelfAnim is empty, so Proceed's animation stage stays paused until
/// ClearCastAngle.
/// </summary>
public virtual void SetCastSelf() {
    zapping = true;
    if (string.IsNullOrEmpty(zapSelfAnim)) return;
    _animation.CrossFade(zapSelfAnim);
}

/// <summary>
/// Works like SetBowAngle without a weapon. The angle is wrapped before the left-facing mirror is
/// applied.
/// </summary>
public virtual void SetCastAngle(float angle) {
    zapping = true;

    faceDirection = Vector3.RotateTowards(faceDirection, new Vector3(moveDirection.x != 0 ? moveDirection.x : 1, 0, 0), rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000f);

    if (string.IsNullOrEmpty(zapCircleAnim)) return;

    while (angle < 0) angle += 360;
    while (angle > 360) angle -= 360;

    _animation.CrossFade(zapCircleAnim);
    _animation[zapCircleAnim].speed = 0; // pause at current zap angle point

    if (faceDirection.x < 0) angle = 360 - angle;

    _animation[zapCircleAnim].normalizedTime = angle / 360f;

    _animation.Sample();
}

/// <summary>
/// Releases the pose held by SetCastSelf or SetCastAngle.
/// </summary>
public virtual void ClearCastAngle() {
    zapping = false;
}

}
