-- NextGenTV: the screens of the app, driven through the runtime's bindings (ui, aio, util, media).
-- The TV service is the launch parameter "tvservice" (e.g. /MainPage.xaml?tvservice=http://127.0.0.1:5391/).

local launch = arg and arg[2] or {}
local service = launch.tvservice or os.getenv("tvservice") or ""
local product = "nextgentv/phone/1.0"
local favorites = {}

local function log(text)
  util.log("NextGenTV: " .. text)
end

-- GET a JSON document of the service; done(table) on success, failed(text) otherwise.
local function fetch(path, done, failed)
  local body, status = {}, 0
  aio.http(service .. path, function(sock, code, a, b)
    if code == 10 then
      status = a
    elseif code == 1 then
      body[#body + 1] = a
    elseif code == 8 then
      if status == 200 then
        done(util.jsondecode(table.concat(body)))
      elseif failed then
        failed("HTTP " .. tostring(status))
      end
    elseif code == -1 and failed then
      failed(tostring(b))
    end
  end)
end

local function clock(seconds)
  return os.date("%H:%M", seconds)
end

local show_home, show_live_guide, show_program_guide, show_vod_guide, show_details, show_player, show_favorites, show_search

local function nav(page)
  page.home_nav_btn_live.onclick = function() show_live_guide() end
  page.home_nav_btn_vod.onclick = function() show_vod_guide() end
  page.home_nav_btn_favorites.onclick = function() show_favorites() end
  page.home_nav_btn_search.onclick = function() show_search() end

end

function show_home()
  ui.loadshow("HomePage", function(ok, page)
    page.home_title.text = "NextGenTV"
    nav(page)
    page.home_tiles.templates = { home_mkt_cell = { "home_mkt_btn_info", "home_mkt_btn_left" } }
    fetch("guide/v3/vod/" .. product .. "/catalog.json", function(vod)
      local rows = {}
      for i, v in ipairs(vod) do
        rows[#rows + 1] = { v.title, v.genre, template = "home_mkt_cell", index = i }
      end
      page.home_tiles.data = rows
      page.home_tiles.onrowclick = function(row) show_details(vod[row.index]) end
    end, function(err) page.home_title.text = "NextGenTV (offline: " .. err .. ")" end)
  end)
end

function show_live_guide()
  ui.loadshow("LiveGuide", function(ok, page)
    page.live_guide_title.text = "Live TV"
    page.live_guide_list.templates = { live_guide_cell = { "live_guide_cell_title", "live_guide_cell_subtitle" } }
    fetch("guide/v3/lineup/" .. product .. "/tv-live.json", function(channels)
      local rows = {}
      for i, c in ipairs(channels) do
        rows[#rows + 1] = { c.displayName, c.hasProgramData == "true" and "Guide" or "", template = "live_guide_cell", index = i }
      end
      page.live_guide_list.data = rows
      page.live_guide_list.onrowclick = function(row) show_program_guide(channels[row.index]) end
    end, function(err) page.live_guide_title.text = "Live TV: " .. err end)
  end)
end

function show_program_guide(channel)
  ui.loadshow("LiveProgramGuide", function(ok, page)
    page.live_program_guide_title.text = channel.displayName
    page.live_program_guide_list.templates = { live_program_guide_cell = { "live_program_guide_cell_pgm_time", "live_program_guide_cell_title", "live_program_guide_cell_desc" } }
    -- All the channel's programmes, in start order.
    fetch("guide/v3/program/" .. product .. "/" .. channel.inventoryId .. "/0.2147483647.json", function(programs)
      local rows = {}
      for i, p in ipairs(programs) do
        rows[#rows + 1] = { clock(p.startTime), p.title, p.description or "", template = "live_program_guide_cell", index = i }
      end
      page.live_program_guide_list.data = rows
    end, function(err) page.live_program_guide_title.text = channel.displayName .. ": " .. err end)
    page.live_program_guide_btn_play.onclick = function()
      show_player(channel.displayName, channel.inventoryId)
    end
    page.live_program_guide_btn_favorite.onclick = function()
      favorites[#favorites + 1] = { title = channel.displayName, id = channel.inventoryId, live = true }
    end
  end)
end

function show_vod_guide()
  ui.loadshow("VodGuide", function(ok, page)
    page.vod_guide_title.text = "On demand"
    page.vod_guide_list.templates = { vod_guide_cell = { "vod_guide_cell_title", "vod_guide_cell_subtitle" } }
    fetch("guide/v3/vod/" .. product .. "/catalog.json", function(vod)
      local rows = {}
      for i, v in ipairs(vod) do
        rows[#rows + 1] = { v.title, v.genre, template = "vod_guide_cell", index = i }
      end
      page.vod_guide_list.data = rows
      page.vod_guide_list.onrowclick = function(row) show_details(vod[row.index]) end
    end, function(err) page.vod_guide_title.text = "On demand: " .. err end)
  end)
end

function show_details(item)
  ui.loadshow("VodDetails", function(ok, page)
    page.vod_details_title.text = item.title
    page.vod_details_meta.text = (item.genre or "") .. ", " .. tostring(item.duration or 0) .. " min" .. (item.premium and ", premium" or "")
    page.vod_details_desc.text = item.description or ""
    page.vod_details_btn_play.onclick = function() show_player(item.title, item.id) end
    page.vod_details_btn_favorite.onclick = function()
      favorites[#favorites + 1] = { title = item.title, id = item.id, genre = item.genre }
      page.vod_details_btn_favorite.text = "In favourites"
    end
  end)
end

function show_player(title, id)
  ui.loadshow("PlayVideo", function(ok, page)
    page.play_title.text = title
    page.play_status.text = "opening"
    local player = media.player(function(p, event, a, b)
      local names = { [1] = "started", [2] = "stopped", [4] = "playing", [5] = "completed", [0] = "closed", [-1] = "error" }
      local name = names[event]
      if name then page.play_status.text = name .. (event == -1 and (": " .. tostring(a)) or "") end
    end)
    page.main_video.player = player
    media.play(player, service .. "stream/main/" .. id .. "/start/0.fmp4")
  end)
end

function show_favorites()
  ui.loadshow("FavoritesScreen", function(ok, page)
    page.favorites_title.text = #favorites == 0 and "No favourites yet" or "Favourites"
    page.favorites_list.templates = {
      favorites_vod_cell = { "favorites_vod_cell_title", "favorites_vod_cell_network" },
      favorites_live_cell = { "favorites_live_cell_title" } }
    local rows = {}
    for i, f in ipairs(favorites) do
      if f.live then
        rows[#rows + 1] = { f.title, template = "favorites_live_cell", index = i }
      else
        rows[#rows + 1] = { f.title, f.genre or "", template = "favorites_vod_cell", index = i }
      end
    end
    page.favorites_list.data = rows
    page.favorites_list.onrowclick = function(row)
      local f = favorites[row.index]
      show_player(f.title, f.id)
    end
  end)
end

function show_search()
  ui.loadshow("Search", function(ok, page)
    page.search_results.templates = { search_guide_cell = { "search_guide_cell_title", "search_guide_cell_subtitle" } }
    page.search_btn.onclick = function()
      local text = page.search_text.text or ""
      if text == "" then
        page.search_status.text = "Type what to look for"
        return
      end
      fetch("guide/v3/search/" .. product .. "/" .. text .. ".json", function(hits)
        local rows = {}
        for i, h in ipairs(hits) do
          rows[#rows + 1] = { h.title, h.type, template = "search_guide_cell", index = i }
        end
        page.search_status.text = #hits .. " found"
        page.search_results.data = rows
      end, function(err) page.search_status.text = err end)
    end
  end)
end

log("starting with service " .. service)
show_home()
