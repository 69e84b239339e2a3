print("main.lua running")
ui.loadshow("HomePage", function(ok, page)
  page.home_title.text = "Hello"
end)
