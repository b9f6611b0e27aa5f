/*
 * Stand-in for FsBattleDll, the game's native battle engine (called through NativeToolsEx). It
 * holds only the entry points the client calls. A battle keeps the teams that the two sides' json
 * hands it ({"team":[{"heroId":..,"armyPos":..,"subSoldierType":..,"soldierCount":..},..]}), one
 * actor leading each team; each step every team with soldiers left strikes the first standing team
 * of the other side, and the battle ends when one side has nothing left (or at its time limit, a
 * draw). It raises the team and actor messages the client registered, and gives its result as the
 * json the reports read: {"result":1|2|3,"army":[{"team":[..]},{"team":[..]}]}.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#if defined(_WIN32)
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

typedef int BOOL;
typedef void (*PrintFunc)(int level, const char *message);
typedef void (*ObjectMessageFunc)(int messageId, void *object, const char *params);
typedef void (*TwoObjectsMessageFunc)(int messageId, void *source, void *target, const char *params);

/* Battle.TEAM_MESSAGE_TYPE and ACTOR_MESSAGE_TYPE. */
enum { TEAM_CREATE = 0, TEAM_DESTROY = 1, TEAM_STATE = 2, TEAM_DEAD = 7 };
enum { ACTOR_CREATE = 0, ACTOR_DESTROY = 1, ACTOR_STATE = 2, ACTOR_SWITCH_TARGET = 8, ACTOR_DEAD = 9, ACTOR_ATTACK = 11 };
/* Actor and team states: standing, moving, fighting, dead. */
enum { STATE_IDLE = 0, STATE_MOVE = 1, STATE_ATTACK = 2, STATE_DEAD = 3 };
/* FightResultType: the attacker wins, loses, or neither side falls in time. */
enum { RESULT_NONE = 0, RESULT_WIN = 1, RESULT_FAILURE = 2, RESULT_DRAW = 3 };

#define MAX_TEAMS 16
#define TEAM_ID_BASE 10000
/* Milliseconds of battle before a draw. */
#define TIME_LIMIT 120000
/* One strike a second: a team kills a tenth of its soldiers (at least one) of its target. */
#define STRIKE_INTERVAL 1000

typedef struct { float x, y, z; } Vec3;

struct Team;

typedef struct Actor {
    int id;
    int state;
    Vec3 pos;
    Vec3 velocity;
    struct Team *team;
    struct Actor *target;
} Actor;

typedef struct Team {
    int id;
    int camp; /* 0 attacker, 1 defender */
    int armyPos;
    int subSoldierType;
    int soldierCount;
    int soldiers;
    int state;
    char heroId[64];
    Actor actor;
} Team;

typedef struct Battle {
    Team teams[MAX_TEAMS];
    int teamCount;
    int time;
    int sinceStrike;
    int result;
    BOOL background;
    unsigned int seed;
    unsigned int terrain;
    float width, height;
    char reportId[64];
    char *resultJson;
} Battle;

static PrintFunc s_print;
static ObjectMessageFunc s_actorMessage;
static TwoObjectsMessageFunc s_twoActorsMessage;
static ObjectMessageFunc s_teamMessage;
static char s_logPath[512];
static BOOL s_logEnable;

static void Print(int level, const char *message)
{
    if (s_print)
        s_print(level, message);
}

static void TeamMessage(Battle *battle, int id, Team *team)
{
    if (s_teamMessage && !battle->background)
        s_teamMessage(id, team, NULL);
}

static void ActorMessage(Battle *battle, int id, Actor *actor)
{
    if (s_actorMessage && !battle->background)
        s_actorMessage(id, actor, NULL);
}

/* ---- reading the sides' json: the members of each object of the "team" array ---- */

static const char *SkipSpace(const char *p)
{
    while (*p == ' ' || *p == '\t' || *p == '\n' || *p == '\r')
        p++;
    return p;
}

/* Reads a string or a number at p into out; returns the position after it. */
static const char *ReadValue(const char *p, char *out, size_t size)
{
    size_t n = 0;
    p = SkipSpace(p);
    if (*p == '"') {
        p++;
        while (*p && *p != '"') {
            if (*p == '\\' && p[1])
                p++;
            if (n + 1 < size)
                out[n++] = *p;
            p++;
        }
        if (*p == '"')
            p++;
    } else {
        while (*p && *p != ',' && *p != '}' && *p != ']' && *p != ' ') {
            if (n + 1 < size)
                out[n++] = *p;
            p++;
        }
    }
    out[n] = 0;
    return p;
}

/* Adds the teams of one side's json; returns the number read, or -1 when it is not a side. */
static int ReadSide(Battle *battle, const char *json, int camp)
{
    const char *p = strstr(json ? json : "", "\"team\"");
    int count = 0;
    if (!p)
        return -1;
    p = strchr(p, '[');
    if (!p)
        return -1;
    p++;
    while (*(p = SkipSpace(p)) == '{' && battle->teamCount < MAX_TEAMS) {
        Team *team = &battle->teams[battle->teamCount];
        memset(team, 0, sizeof(*team));
        p++;
        while (*(p = SkipSpace(p)) && *p != '}') {
            char key[64], value[64];
            p = ReadValue(p, key, sizeof(key));
            p = SkipSpace(p);
            if (*p == ':')
                p++;
            p = ReadValue(p, value, sizeof(value));
            if (strcmp(key, "heroId") == 0)
                snprintf(team->heroId, sizeof(team->heroId), "%s", value);
            else if (strcmp(key, "armyPos") == 0)
                team->armyPos = atoi(value);
            else if (strcmp(key, "subSoldierType") == 0)
                team->subSoldierType = atoi(value);
            else if (strcmp(key, "soldierCount") == 0)
                team->soldierCount = atoi(value);
            p = SkipSpace(p);
            if (*p == ',')
                p++;
        }
        if (*p == '}')
            p++;
        p = SkipSpace(p);
        if (*p == ',')
            p++;
        team->camp = camp;
        team->id = TEAM_ID_BASE + camp * 100 + team->armyPos;
        team->soldiers = team->soldierCount;
        team->state = team->soldiers > 0 ? STATE_IDLE : STATE_DEAD;
        team->actor.id = battle->teamCount + 1;
        team->actor.team = team;
        team->actor.state = team->state;
        team->actor.pos.x = (camp == 0 ? -0.25f : 0.25f) * battle->width;
        team->actor.pos.z = (team->armyPos - 2) * 4.0f;
        battle->teamCount++;
        count++;
    }
    return count;
}

static BOOL SideStanding(Battle *battle, int camp)
{
    for (int i = 0; i < battle->teamCount; i++)
        if (battle->teams[i].camp == camp && battle->teams[i].soldiers > 0)
            return 1;
    return 0;
}

static Team *FirstStanding(Battle *battle, int camp)
{
    for (int i = 0; i < battle->teamCount; i++)
        if (battle->teams[i].camp == camp && battle->teams[i].soldiers > 0)
            return &battle->teams[i];
    return NULL;
}

static void SetState(Battle *battle, Team *team, int state)
{
    if (team->state == state)
        return;
    team->state = state;
    team->actor.state = state;
    TeamMessage(battle, TEAM_STATE, team);
    ActorMessage(battle, ACTOR_STATE, &team->actor);
}

static void Judge(Battle *battle)
{
    BOOL attackers = SideStanding(battle, 0);
    BOOL defenders = SideStanding(battle, 1);
    if (!defenders)
        battle->result = RESULT_WIN;
    else if (!attackers)
        battle->result = RESULT_FAILURE;
    else if (battle->time >= TIME_LIMIT)
        battle->result = RESULT_DRAW;
}

/* Every standing team strikes the first standing team of the other side, all at once. */
static void Strike(Battle *battle)
{
    int losses[MAX_TEAMS] = { 0 };
    for (int i = 0; i < battle->teamCount; i++) {
        Team *team = &battle->teams[i];
        if (team->soldiers <= 0)
            continue;
        Team *target = FirstStanding(battle, 1 - team->camp);
        if (!target)
            continue;
        if (team->actor.target != &target->actor) {
            team->actor.target = &target->actor;
            ActorMessage(battle, ACTOR_SWITCH_TARGET, &team->actor);
        }
        SetState(battle, team, STATE_ATTACK);
        ActorMessage(battle, ACTOR_ATTACK, &team->actor);
        int kill = team->soldiers / 10;
        losses[target - battle->teams] += kill > 0 ? kill : 1;
    }
    for (int i = 0; i < battle->teamCount; i++) {
        Team *team = &battle->teams[i];
        if (losses[i] == 0 || team->soldiers <= 0)
            continue;
        team->soldiers -= losses[i];
        if (team->soldiers <= 0) {
            team->soldiers = 0;
            SetState(battle, team, STATE_DEAD);
            ActorMessage(battle, ACTOR_DEAD, &team->actor);
            TeamMessage(battle, TEAM_DEAD, team);
        }
    }
}

static void AppendSide(Battle *battle, char *out, size_t size, int camp)
{
    size_t n = strlen(out);
    BOOL first = 1;
    n += snprintf(out + n, size - n, "{\"team\":[");
    for (int i = 0; i < battle->teamCount && n < size; i++) {
        Team *team = &battle->teams[i];
        if (team->camp != camp)
            continue;
        n += snprintf(out + n, size - n,
                      "%s{\"armyPos\":%d,\"heroId\":\"%s\",\"isDead\":%s,\"soldierCount\":%d,\"wounderSoldierCountSum\":0,"
                      "\"comAtkDamageSum\":%d,\"teamSkillCountSum\":0,\"restoreSoldierCountSum\":0,\"loseSoldierCountSum\":%d}",
                      first ? "" : ",", team->armyPos, team->heroId, team->soldiers <= 0 ? "true" : "false", team->soldierCount,
                      0, team->soldierCount - team->soldiers);
        first = 0;
    }
    if (n < size)
        snprintf(out + n, size - n, "]}");
}

static const char *Result(Battle *battle)
{
    size_t size = 256 + (size_t)battle->teamCount * 256;
    free(battle->resultJson);
    battle->resultJson = (char *)malloc(size);
    if (!battle->resultJson)
        return NULL;
    snprintf(battle->resultJson, size, "{\"result\":%d,\"army\":[", battle->result);
    AppendSide(battle, battle->resultJson, size, 0);
    strncat(battle->resultJson, ",", size - strlen(battle->resultJson) - 1);
    AppendSide(battle, battle->resultJson, size, 1);
    strncat(battle->resultJson, "]}", size - strlen(battle->resultJson) - 1);
    return battle->resultJson;
}

/* The navmesh names the field's size ("battlefield WIDTH HEIGHT"); 200 by 120 without it. */
static Battle *NewBattle(const unsigned char *data, unsigned int terrain, unsigned int seed, const char *reportId, BOOL background)
{
    Battle *battle = (Battle *)calloc(1, sizeof(Battle));
    if (!battle)
        return NULL;
    battle->width = 200;
    battle->height = 120;
    if (data) {
        char text[64] = { 0 };
        memcpy(text, data, sizeof(text) - 1);
        float w, h;
        if (sscanf(text, "battlefield %f %f", &w, &h) == 2 && w > 0 && h > 0) {
            battle->width = w;
            battle->height = h;
        }
    }
    battle->terrain = terrain;
    battle->seed = seed;
    battle->background = background;
    snprintf(battle->reportId, sizeof(battle->reportId), "%s", reportId ? reportId : "");
    return battle;
}

/* ---- entry points ---- */

EXPORT const char *NativeGetVersionInfo(void) { return "FsBattle 1.0"; }

EXPORT void NativeRegisterPrintCallbackFunc(PrintFunc func) { s_print = func; }
EXPORT void NativeUnRegisterPrintCallbackFunc(void) { s_print = NULL; }
EXPORT BOOL NativeRegisterNativeMessageActorFunc(ObjectMessageFunc func) { s_actorMessage = func; return 1; }
EXPORT BOOL NativeUnRegisterNativeMessageActorFunc(void) { s_actorMessage = NULL; return 1; }
EXPORT BOOL NativeRegisterNativeMessageActorFunc2(TwoObjectsMessageFunc func) { s_twoActorsMessage = func; return 1; }
EXPORT BOOL NativeUnRegisterNativeMessageActorFunc2(void) { s_twoActorsMessage = NULL; return 1; }
EXPORT BOOL NativeRegisterNativeMessageTeamFunc(ObjectMessageFunc func) { s_teamMessage = func; return 1; }
EXPORT BOOL NativeUnRegisterNativeMessageTeamFunc(void) { s_teamMessage = NULL; return 1; }

EXPORT void NativeSetBattleLogPath(const char *path) { snprintf(s_logPath, sizeof(s_logPath), "%s", path ? path : ""); }
EXPORT void NativeSetBattleLogEnable(BOOL enable) { s_logEnable = enable; }
EXPORT void *NativeSetDebugParam(void *battle, void *param) { (void)param; return battle; }

/* The config tables: this engine keeps none of them, but takes each as loaded. */
EXPORT BOOL NativeLoadSoldierTypeData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadChangeModelData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadTeamActorNumData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadFormationData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadSkillData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadSkillConditionData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadSkillEffectData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadSkillEffectClassifyInfo(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadSkillEffectConditionInfo(const char *data, int size) { (void)data; return size >= 0; }
EXPORT BOOL NativeLoadBattleConfigData(const char *data, int size) { (void)data; return size >= 0; }
EXPORT void NativeSoldierTypeDataDestory(void) {}
EXPORT void NativeChangeModelDataDestory(void) {}
EXPORT void NativeTeamActorNumDataDestory(void) {}
EXPORT void NativeFormationDataDestory(void) {}
EXPORT void NativeSkillDataDestory(void) {}
EXPORT void NativeSkillConditionDataDestory(void) {}
EXPORT void NativeSkillEffectDataDestory(void) {}
EXPORT void NativeSkillEffectClassifyInfoDestory(void) {}
EXPORT void NativeSkillEffectConditionInfoDestory(void) {}
EXPORT void NativeBattleConfigDataDestory(void) {}

EXPORT void *NativeCrateBattle(const unsigned char *data, unsigned int terrain, unsigned int seed, const char *reportId)
{
    return NewBattle(data, terrain, seed, reportId, 0);
}

EXPORT void *NativeCrateBackgroundBattle(const unsigned char *data, unsigned int terrain, unsigned int seed, const char *reportId)
{
    return NewBattle(data, terrain, seed, reportId, 1);
}

/* Both sides' teams, each raised as a team and its leading actor. */
EXPORT BOOL NativeBattleInitByJson(Battle *battle, const char *attacker, const char *defender)
{
    if (!battle)
        return 0;
    battle->teamCount = 0;
    if (ReadSide(battle, attacker, 0) < 0 || ReadSide(battle, defender, 1) < 0) {
        Print(2, "FsBattle: a side's json has no team list");
        return 0;
    }
    for (int i = 0; i < battle->teamCount; i++) {
        TeamMessage(battle, TEAM_CREATE, &battle->teams[i]);
        ActorMessage(battle, ACTOR_CREATE, &battle->teams[i].actor);
    }
    Judge(battle);
    return 1;
}

/* This engine has no skills: both stages pass. */
EXPORT void *NativeBattlePassiveSkillStage(Battle *battle) { return battle; }
EXPORT void *NativeBattleCommandSkillStage(Battle *battle) { return battle; }

EXPORT void NativeUpdate(Battle *battle, int dTime)
{
    if (!battle || battle->result != RESULT_NONE || dTime <= 0)
        return;
    battle->time += dTime;
    battle->sinceStrike += dTime;
    while (battle->sinceStrike >= STRIKE_INTERVAL && battle->result == RESULT_NONE) {
        battle->sinceStrike -= STRIKE_INTERVAL;
        Strike(battle);
        Judge(battle);
    }
    if (battle->result == RESULT_NONE)
        Judge(battle);
}

EXPORT BOOL NativeIsBattleEnd(Battle *battle) { return battle && battle->result != RESULT_NONE; }
EXPORT const char *NativeGetBattleResult(Battle *battle) { return battle && battle->result != RESULT_NONE ? Result(battle) : NULL; }
EXPORT int NativeGetBattleResultInt(Battle *battle) { return battle ? battle->result : RESULT_NONE; }

EXPORT void NativeBattleDestory(Battle *battle)
{
    if (!battle)
        return;
    for (int i = 0; i < battle->teamCount; i++) {
        ActorMessage(battle, ACTOR_DESTROY, &battle->teams[i].actor);
        TeamMessage(battle, TEAM_DESTROY, &battle->teams[i]);
    }
    free(battle->resultJson);
    free(battle);
}

EXPORT float NativeBattleWidth(Battle *battle) { return battle ? battle->width : 0; }
EXPORT float NativeBattleHeight(Battle *battle) { return battle ? battle->height : 0; }

/* ---- teams and actors ---- */

EXPORT int NativeGetTeamID(Team *team) { return team ? team->id : 0; }
EXPORT int NativeGetArmyPos(Team *team) { return team ? team->armyPos : 0; }
EXPORT int NativeGetTeamState(Team *team) { return team ? team->state : STATE_DEAD; }
EXPORT int NativeGetArmyTypeByTeam(Team *team) { return team ? team->camp : 0; }
EXPORT int NativeGetTeamSoldierCount(Team *team) { return team ? team->soldiers : 0; }
EXPORT const char *NativeGetTeamProp(Team *team) { return team ? team->heroId : ""; }

EXPORT BOOL NativeGetTeamPos(Team *team, Vec3 *pos)
{
    if (!team || !pos)
        return 0;
    *pos = team->actor.pos;
    return 1;
}

EXPORT int NativeGetActorID(Actor *actor) { return actor ? actor->id : 0; }
EXPORT int NativeGetActorState(Actor *actor) { return actor ? actor->state : STATE_DEAD; }
EXPORT int NativeGetActorTeamID(Actor *actor) { return actor ? actor->team->id : 0; }
EXPORT int NativeGetArmyTypeByActor(Actor *actor) { return actor ? actor->team->camp : 0; }
EXPORT int NativeGetSoldierType(Actor *actor) { return actor ? actor->team->subSoldierType / 100 : 0; }
EXPORT int NativeGetSubSoldierType(Actor *actor) { return actor ? actor->team->subSoldierType : 0; }
EXPORT int NativeGetActorAttackType(Actor *actor) { return actor ? 1 : 0; }
EXPORT int NativeGetActorAttackSpeedPercent(Actor *actor) { return actor ? 100 : 0; }
EXPORT float NativeGetActorRadius(Actor *actor) { return actor ? 1.0f : 0; }
EXPORT float NativeGetActorCollisionRadius(Actor *actor) { return actor ? 0.5f : 0; }
EXPORT void *NativeGetActorTarget(Actor *actor) { return actor ? actor->target : NULL; }
EXPORT const char *NativeGetActorProp(Actor *actor) { return actor ? actor->team->heroId : ""; }

EXPORT BOOL NativeGetActorPos(Actor *actor, Vec3 *pos)
{
    if (!actor || !pos)
        return 0;
    *pos = actor->pos;
    return 1;
}

EXPORT BOOL NativeGetActorVelocity(Actor *actor, Vec3 *velocity)
{
    if (!actor || !velocity)
        return 0;
    *velocity = actor->velocity;
    return 1;
}
