using UnityEngine;

public partial class Creature {

// Depth limits: rooms reach from minCreatureZ to maxCreatureZ, passages to maxCreatureZPassage
// either way.
public const float minCreatureZ = -3, maxCreatureZ = 3, maxCreatureZPassage = 1;

public MonsterType monsterType;
public int hp = 10;
public float walkSpeed = 3, rotateSpeed = 500, gravity = 20, jumpHeight = 1.5f, groundedTimeout = 0.25f;
public bool canJump;
// An attack takes attackTime; it reaches creatures whose body is within reach of this one's.
public float attackTime = 0.6f, reach = 0.5f;
// Equipment: slot 0 holds the weapon, and the wands sit from firstWandSlot on.
public Item[] equipmentSlots = new Item[0];
public int firstWandSlot = 2;

// Animation clips and speeds
public Animation _animation;
public string idleAnim = "idle", walkAnim = "walk", jumpAnim = "jump", landAnim = "land", fallAnim = "fall", flyAnim = "fly",
    climbUpAnim = "climbup", climbDownAnim = "climbdown", sleepAnim = "sleep", paralysisAnim = "idle", attackAnim = "attack",
    bowCircleAnim = "", zapCircleAnim = "", zapSelfAnim = "";
public float attackAnimationSpeed = 1, climbAnimationSpeed = 1, flyAnimationSpeed = 1, idleAnimationSpeed = 1,
    jumpAnimationSpeed = 1, landAnimationSpeed = 1, sleepAnimSpeed = 1, walkAnimationSpeed = 1;
public bool speciallyAnimated, walkAnimationForLadderCrossing;
public GameObject sweep;
public Material sweepMaterial;
public CharacterController controller;

// Status effects
public StatusEffect paralysis = new StatusEffect(), frozen = new StatusEffect(), sleep = new StatusEffect(),
    tame = new StatusEffect(), peace = new StatusEffect(), jumping = new StatusEffect(), levitation = new StatusEffect(),
    flee = new StatusEffect(), burden = new StatusEffect();

// Control: set by the player's input or the creature's own mind
public Vector2 control;
public bool controlJump, controlAttackNow, controlAttackReady, controlRest;
public Vector3 targetLocation;
public Creature targetCreature;
public Item targetItem;

// State
public Room currentRoom;
public float fixedZ, climbZOffset;
public bool climbZone, climbZoneBottom;
public int climbDir, specialWallTriggerState = -1;
public Vector3 moveDirection, faceDirection, faceDirectionTarget, inAirVelocity, hitNormal;
public float moveSpeed, verticalSpeed, lastGroundedTime, lastJumpButtonTime = -10, propel;
public bool jumpInProgress, attacking, zapping;
public CharacterState _characterState;
public CollisionFlags collisionFlags;
public Object standingOnObject;
public Creature mount, stuckTo, attackTarget;
public Attack attack;
public Item attackItem, attackLauncher;
public float attackTimeRemaining, attackTimePoint;
public string currentAttackAnim = "";
// Game time this creature has used (UseTime).
public float timeUsed;
public CreatureLogger logger;

public bool IsPlayer() {
    return this == Player.creature;
}

public bool IsAlive() {
    return hp > 0;
}

public Room CurrentRoom() {
    return currentRoom;
}

public string LabelThe() {
    return IsPlayer() ? "you" : "the " + monsterType.name;
}

public float DistanceTo(Vector3 p) {
    return (p - transform.position).magnitude;
}

// On the player's screen: in the map section shown, and within half a screen width of the player.
bool OnScreen() {
    var p = Player.creature;
    return p && currentRoom && currentRoom.section == MapLayer.shownSection && Mathf.Abs(transform.position.x - p.transform.position.x) < 12;
}

public void Log(string s) {
    if (logger != null) logger.Add(s);
}

public void UseTime(float t) {
    timeUsed += t;
}

// A heavy load slows the creature down.
float IntrinsicSpeedMultiplier() {
    return 1 / (1 + burden.Total());
}

string IdleAnim() {
    return idleAnim;
}

string SleepAnim() {
    return string.IsNullOrEmpty(sleepAnim) ? IdleAnim() : sleepAnim;
}

int FirstEquipmentSlotIndex(ItemCategory c) {
    return c == ItemCategory.Wand ? firstWandSlot : 0;
}

// Control becomes the move direction and speed, the facing and the state. Left and right walk; up
// and down move only on a climb zone.
void UpdateSmoothedMovementDirection(float deltaT) {
    var v = climbZone ? control.y : 0;
    moveDirection = new Vector3(control.x, v, 0);
    if (moveDirection.magnitude > 1) moveDirection = moveDirection.normalized;
    moveSpeed = moveDirection != Vector3.zero ? walkSpeed : 0;
    if (control.x != 0) faceDirectionTarget = new Vector3(control.x > 0 ? 1 : -1, 0, 0);
    if (climbZone && (v != 0 || _characterState == CharacterState.Climbing && !IsGrounded())) _characterState = CharacterState.Climbing;
    else if (jumpInProgress) _characterState = CharacterState.Jumping;
    else _characterState = moveSpeed > 0 ? CharacterState.Walking : CharacterState.Idle;
}

// The player stands on what its CharacterController last met below; other creatures on their
// room's floor. A grounded time in the future (a blocked creature, see Proceed) holds a creature
// as grounded; one more than 100 seconds back (a jump press) counts it as off the ground, as does
// a rising jump.
public bool IsGrounded() {
    if (jumpInProgress && verticalSpeed > 0) return false;
    if (lastGroundedTime < Time.time - 100) return false;
    if (lastGroundedTime > Time.time) return true;
    if (IsPlayer()) return (collisionFlags & CollisionFlags.Below) != 0;
    return currentRoom && transform.position.y <= currentRoom.FloorY() + 0.01f;
}

void ApplyGravity(float deltaT) {
    if (_characterState == CharacterState.Climbing || levitation.On() || IsGrounded()) verticalSpeed = 0;
    else verticalSpeed -= gravity * deltaT;
}

// A jump press sets the grounded time more than 100 seconds back (Proceed); that starts the jump.
void ApplyJumping() {
    if (lastGroundedTime < Time.time - 100) Jump();
}

// Starts a jump after a press; the press is used up either way. The jumping effect doubles the
// height.
void Jump() {
    lastGroundedTime = Time.time;
    if (!canJump || jumpInProgress) return;
    verticalSpeed = Mathf.Sqrt(2 * gravity * (jumping.On() ? jumpHeight * 2 : jumpHeight));
    jumpInProgress = true;
    _characterState = CharacterState.Jumping;
}

// Starts an attack: on the target creature when it is in reach, else on the nearest creature in
// reach ahead, else at the air. The blow lands halfway through: attackTimePoint counts remaining
// time, as Proceed does.
void DoAttack() {
    attackTarget = targetCreature && targetCreature.IsAlive() && InReach(targetCreature) ? targetCreature : NearestInReach();
    var weapon = equipmentSlots.Length > 0 ? equipmentSlots[0] as Weapon : null;
    attack = new Attack(weapon ? weapon.damage : monsterType.damage);
    attackItem = weapon;
    attackLauncher = null;
    attacking = true;
    attackTimeRemaining = attackTime / IntrinsicSpeedMultiplier();
    attackTimePoint = attackTimeRemaining / 2;
    currentAttackAnim = attackAnim;
    if (_animation) {
        _animation[attackAnim].normalizedTime = 0;
        _animation[attackAnim].speed = attackAnimationSpeed;
        _animation.CrossFade(attackAnim, 0.1f);
    }
    if (attackTarget) Log("Attacks " + attackTarget.LabelThe());
}

bool InReach(Creature o) {
    var d = o.transform.position - transform.position;
    return Mathf.Abs(d.x) - (monsterType.xSize + o.monsterType.xSize) / 2 <= reach &&
        Mathf.Abs(d.z) - (monsterType.zSize + o.monsterType.zSize) / 2 <= reach && Mathf.Abs(d.y) < monsterType.ySize;
}

Creature NearestInReach() {
    Creature best = null;
    foreach (var o in Dungeon.instance.creatures) {
        if (!o || o == this || !o.IsAlive() || !InReach(o)) continue;
        var dx = o.transform.position.x - transform.position.x;
        if (dx * faceDirection.x < 0) continue; // behind
        if (!best || Mathf.Abs(dx) < Mathf.Abs(best.transform.position.x - transform.position.x)) best = o;
    }
    return best;
}

public void BeAttacked(Attack a, Creature by, Item item, Item launcher) {
    if (!IsAlive()) return;
    Log(by.LabelThe() + " " + a.verb + " " + LabelThe());
    LoseHP(a.damage, by.LabelThe());
}

public void LoseHP(int amount, string cause) {
    hp -= amount;
    Log("Loses " + amount + " HP: " + cause);
    if (IsPlayer()) Player.Interrupt();
    if (hp <= 0) attacking = false;
}

// The body of a dead creature comes to rest on its room's floor.
void SettleRagdoll() {
    verticalSpeed = 0;
    moveSpeed = 0;
    if (!currentRoom || transform.position.y == currentRoom.FloorY()) return;
    var pos = transform.position;
    pos.y = currentRoom.FloorY();
    transform.position = pos;
}

// Pushes a blocking walker aside in depth, away from this creature's depth (to the back when level
// with it), or the other way when that side is closed. False when it cannot be moved.
bool PushAround(Creature other, float deltaT) {
    var from = other.transform.position;
    var dz = Mathf.Max(other.monsterType.zSpeed, 1) * deltaT;
    var dir = from.z >= transform.position.z ? 1 : -1;
    if (!Dungeon.instance.TryMoveCreatureAt(from, from + new Vector3(0, 0, dir * dz), other).hit) return true;
    return !Dungeon.instance.TryMoveCreatureAt(from, from + new Vector3(0, 0, -dir * dz), other).hit;
}

// Held by another creature (a web, a grab) while it lives.
bool Stuck() {
    return stuckTo && stuckTo.IsAlive();
}

void GiveStuckMessage(bool moving) {
    if (moving && IsPlayer()) UI.DoQuickMessage("You are stuck to " + stuckTo.LabelThe() + ".");
}

public virtual void OnControllerColliderHit(ControllerColliderHit hit) {
    hitNormal = hit.normal;
}

}
