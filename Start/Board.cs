// The start's scene: the board (regions, locations, paths, the A* graph over the locations) and the four heroes.
using System;
using System.Collections.Generic;
using UnityEngine;

static partial class Scene
{
    // Regions on a 3x2 grid (x, y), each with three locations; the first location of a region heals.
    const string Map = "Cintra 0 0 Attre Brugge Sodden;DuenCanell 1 0 Brokilon Verden Ebbing;Wyzima 2 0 Vizima Maribor Ellander;"
        + "DolBlathana 0 1 Lyria Aedirn Vengerberg;Tretogor 1 1 Novigrad Oxenfurt Tretogor;Mahakam 2 1 Carreras Dillingen Tyr";
    // Paths between regions: from location, to location, gold cost. Each region has a free one, so fast travel always has somewhere to go.
    const string Roads = "Brugge Brokilon 0;Verden Vizima 2;Sodden Lyria 1;Ebbing Novigrad 0;Ellander Carreras 1;Aedirn Novigrad 0;Oxenfurt Carreras 0;Ellander Tyr 0;Aedirn Oxenfurt 0";
    /// <summary>
    /// Holds every location by name, filled while Board runs. Roads and the hero start names look
    /// locations up here, so each name must appear only once in Map.
    /// </summary>
    static readonly Dictionary<string, Location> places = new Dictionary<string, Location>();

    static void Board()
    {
        var board = Root("Regions");
        var paths = Obj("Paths", board);
        var graph = Add<AstarPath>(Root("A*"));
        var nodes = new Dictionary<Location, Pathfinding.GraphNode>();
        var regions = new Dictionary<string, Region>();
        // Counts locations across all regions in Map order, so the leads rotate: Attre gets
        // combat, Brugge magic, Sodden diplomacy, then Brokilon combat again. The increment sits
        // only in the diplomacy line, so the three lines must keep their order.
        int lead = 0;
        foreach (var row in Map.Split(';'))
        {
            var w = row.Split(' ');
            var r = Add<Region>(board, w[0]);
            r.tag = "Region";
            regions[w[0]] = r;
            // Grid cells are 40 units apart, so DuenCanell at (1, 0) sits at x 40.
            r.transform.localPosition = new Vector3(int.Parse(w[1]) * 40, int.Parse(w[2]) * 40, 0);
            r.waypointActive = r.waypointSelected = r.waypointHighlighted = particlePrefab;
            Obj("FateMarker", r.gameObject, null, false);
            r.fxDispatcher = Add<FXRegionDispatcher>(r.gameObject, "Fx");
            r.fxDispatcher.fxFate = Add<UIAnimatedToogle>(r.fxDispatcher.gameObject, "Fate");
            r.enemies = Add<Enemies>(r.gameObject, "Enemies");
            r.enemies.region = r;
            // The enemy deck is read by reflection from a GameStateController field named Region,
            // then the region name, then Deck, e.g. RegionCintraDeck. If no such field exists,
            // GetField returns null and this line throws.
            r.enemies.enemyDeck = (UIDeck)typeof(GameStateController).GetField("Region" + w[0] + "Deck").GetValue(game);
            var locs = new List<Location>();
            for (int i = 3; i < w.Length; i++)
            {
                var l = Add<Location>(r.gameObject, w[i]);
                l.tag = "Location";
                // Within a region, locations step 12 units to the right and alternate between y 0
                // and y 10.
                l.transform.localPosition = new Vector3((i - 3) * 12, (i - 3) % 2 * 10, 0);
                l.region = r;
                l.isHeal = i == 3;
                l.leadCombat = lead % 3 == 0 ? 1 : 0;
                l.leadMagic = lead % 3 == 1 ? 1 : 0;
                l.leadDiplomacy = lead++ % 3 == 2 ? 1 : 0;
                l.waypointOrgin = l.waypointActive = l.waypointSelected = l.waypointHighlighted = particlePrefab;
                // Each location gets four move slots below it, at x -3, -1, 1 and 3.
                foreach (var h in new[] { -3, -1, 1, 3 }) Add<MoveSlot>(l.gameObject, "Slot").transform.localPosition = new Vector3(h, -2, 0);
                places[l.name] = l;
                locs.Add(l);
                // The location is parented before its local position is set, so this world
                // position already includes the region offset.
                nodes[l] = graph.AddNode(l.transform.position);
            }
            r.locations = locs.ToArray();
            // Joins each location to the next one and the last back to the first, forming a free
            // ring of three paths per region.
            for (int i = 0; i < locs.Count; i++) Path(paths, locs[i], locs[(i + 1) % locs.Count], 0);
        }
        foreach (var row in Roads.Split(';'))
        {
            var w = row.Split(' ');
            var p = Path(paths, places[w[0]], places[w[1]], int.Parse(w[2]));
            // A road's ends lie in two regions, which become neighbours of each other. They are
            // added once, even when several roads join them, e.g. Aedirn–Novigrad and
            // Aedirn–Oxenfurt.
            var (a, b) = (p.first.region, p.second.region);
            if (!a.neighbor.Contains(b)) { a.neighbor.Add(b); b.neighbor.Add(a); }
        }
        foreach (var l in places.Values)
            foreach (var p in l.waypoints) graph.Connect(nodes[p.first], nodes[p.second], p.cost + 1);
        game.badFateOnInt = new List<Region> { regions["Cintra"], regions["Mahakam"] };
        game.smallMonsterOnInt = new List<Region> { regions["DolBlathana"], regions["Wyzima"] };

        var heroes = Root("Characters");
        var turns = game.GetComponent<PlayerTurnSwitcher>();
        turns.characters = new List<Character>
        {
            Hero<Geralt, GeraltAI>(heroes, "Vizima", Color.white, game.XPGeraltDeck),
            Hero<Triss, TrissAI>(heroes, "Tretogor", new Color(1, 0.4f, 0.2f), game.XPTrissDeck),
            Hero<Yarpen, YarpenAI>(heroes, "Carreras", new Color(0.9f, 0.7f, 0.2f), game.XPYarpenDeck),
            Hero<Dandelion, DandelionAI>(heroes, "Oxenfurt", new Color(0.3f, 0.5f, 1), game.XPDandelionDeck),
        };
    }

    // A path both ends know, with a walking spline from the first to the second.
    static LocationPath Path(GameObject parent, Location a, Location b, int cost)
    {
        var p = Add<LocationPath>(parent, a.name + "-" + b.name);
        p.first = a;
        p.second = b;
        p.cost = cost;
        p.speed = 20;
        p.easeType = iTween.EaseType.linear;
        p.walkSpline = Add<SuperSplines.Spline>(p.gameObject);
        foreach (var end in new[] { a, b })
        {
            var node = Obj("Node", p.gameObject).transform;
            node.position = end.transform.position;
            p.walkSpline.splineNodes.Add(node);
        }
        a.waypoints = Append(a.waypoints, p);
        b.waypoints = Append(b.waypoints, p);
        return p;
    }

    static T[] Append<T>(T[] list, T item)
    {
        // Copies the array into a new one that is one element longer. A null array counts as
        // empty, so a location's first path needs no earlier setup.
        var l = new List<T>(list ?? new T[0]) { item };
        return l.ToArray();
    }

    // A hero: inactive until the game starts it, with its AI, A* seeker, figurine and decks.
    static Character Hero<T, TAI>(GameObject parent, string start, Color color, UIDeck xp) where T : Character where TAI : CharacterAI
    {
        // The object takes its class name, so backgroundSprite below becomes Character-Geralt for
        // Geralt.
        var h = Add<T>(parent, typeof(T).Name, false);
        Add<TAI>(h.gameObject);
        Add<Pathfinding.Seeker>(h.gameObject);
        h.figurine = Obj("Figurine", h.gameObject);
        Obj("Highlight", h.figurine, null, false);
        h.color = color;
        h.backgroundSprite = "Character-" + h.name;
        // start must be a location name from Map; otherwise this lookup throws.
        h.initLocation = places[start];
        h.initGold = 1;
        h.XPDeck = xp;
        h.inventoryQuset = Add<UIDeck>(h.gameObject, "Quest");
        h.inventoryQuset.cardPrefab = questPrefab;
        // Only Yarpen gets a second deck, the team deck.
        if (h is Yarpen y) y.inventoryTeam = Add<UIDeck>(h.gameObject, "Team");
        h.lead = new LeadModel { magicEvidenceRatio = 3, diplomacyEvidenceRatio = 3, combatEvidenceRatio = 3 };
        return h;
    }
}
